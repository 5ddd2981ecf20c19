using System;
using System.Collections.Generic;
using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.DataObjects;
using PirateKings.Framework.DataTypes.Store;
using Newtonsoft.Json.Linq;

/// <summary>
/// This class contains all the data that a login request should return from the server.
/// </summary>
public class LoginResponse : BaseServerResponse
{
	/// <summary>
	/// Premium package data for Panel 2 in the cash store (not the out of cash store).
	/// </summary>
	public ClientPremiumPackage CashStorePremiumPackage;

    /// <summary>
    ///     The date that the user was created - Unformatted
    /// </summary>
    public string CreatedDateUnformatted;

	/// <summary>
	/// Whether the incentivized bonus for connecting to Facebook for the first time was used used on the server. (and the server added it.)
	/// </summary>
    public bool DidReceiveFBBonus;

	/// <summary>
	/// Whether the incentivized bonus for for Facebook Parties was used. (and the server added it.)
	/// </summary>
	public bool DidReceiveFBPartyBonus;

	/// <summary>
	/// Whether the incentivized invite bonus for accepting an invitation to play was used on the server. (and the server added it.)
	/// </summary>
	public bool DidReceiveInviteBonus;

	/// <summary>
	/// Details for the player's purchase for a dynamically generated premium item.
	/// </summary>
	public DynamicParameter[] DynamicParameters;
	/// <summary>
	/// Name/value pairs, exposed as a dictionary through AttributionDataDictionary.
	/// </summary>
	public DynamicParameter[] AttributionData;
	public string AppsFlyerId;
	public bool IsOrganic;

	/// <summary>
	/// Number of slots spins that are free to the Player today, before the Timer has to be restarted.
	/// </summary>
	public int FreeSlotSpinsCount;

	/// <summary>
	/// True if the Player is eligable for his free spin he receives every several hours.
	/// </summary>
    public bool HasFreeSlotSpin;
	
	/// <summary>
	/// A Unique "Console".
	/// The user can use this code in order to Log in on a different device,
	/// with his account.
	/// </summary>
	public string ShortCode;

	/// <summary>
	/// Determines which hidden stars have already been collected by the player (in the status wheel).
	/// </summary>
	public HiddenStarsType HiddenStars;

	/// <summary>
	/// Whether the Player is already connected to facebook.
	/// </summary>
	public bool IsConnectedToFacebook;

	/// <summary>
	/// Whether the Player has Enabled Local Push for him for today.
	/// Local Push is associated with the Out Of Cash Timer and Walls.
	/// </summary>
	public bool IsLocalPushEnabled;

	/// <summary>
	/// Whether the user enabled Push, for the Player's Account.
	/// </summary>
	public bool IsPushEnabled;

	/// <summary>
	/// Whether the Player is viral or not.
	/// Viral players don't see these elements: VideoBonusClaimButton, SpinWheel (Except for in Special Premium Store),
	/// FreeSpinButton, EventsButton and StatusWheel Icon.
	/// </summary>
	public bool IsViral;

	/// <summary>
	/// The new shop prices after a Player finished an island.
	/// </summary>
	public IslandShopPrices IslandShopPrice;

	/// <summary>
	/// User Key
	/// </summary>
    public string Key;

	/// <summary>
	/// Player Session Token
	/// </summary>
	public string SessionToken;

	/// <summary>
	/// Number of seconds to wait before Free Spins are refreshed
	/// </summary>
	public int NextFreeSlotSpinSeconds;

	/// <summary>
	/// The Premium package data for the dialog that shows up when the Player runs out of money.
	/// </summary>
	public ClientPremiumPackage OutOfCashPremiumPackage;

	/// <summary>
	/// The Premium package data for the dialog that shows up when the Player runs out of spins.
	/// </summary>
	public ClientPremiumPackage OutOfSpinsPremiumPackage;

	/// <summary>
	/// The Premium package data for the dialog that shows up when the Player wants to boost one of his powerups.
	/// </summary>
	public ClientPremiumPackage PowerupsPremiumPackage;

	/// <summary>
	/// The Premium package data the top button of the Premium Store,
	/// if the offer is active.
	/// Otherwise - the player can't see it.
	/// </summary>
    public SpecialOfferPremiumPackage SpecialOfferPremiumPackage;

	/// <summary>
	/// Player Metadata
	/// </summary>
	public SimplePlayer PlayerMetaData;

	/// <summary>
	/// Whether the player is eligable for a big sale, which the player sees in the premium cash store.
	/// </summary>
	public PremiumStoreSaleType PremiumStoreSaleType;

	/// <summary>
	/// Profile Server ID
	/// </summary>
	public string ProfileID;

	/// <summary>
	/// The data of the Promotional Pop-up, that the Player will see in the Navigation Bar.
	/// </summary>
	public PromotionalPopupData PromotionalData;

    /// <summary>
    /// The Promotional Icon Data, containing the data
    /// that should be displayed on the Promotional Icon that shows up on the screen in the offer.
    /// </summary>
    public NavigationIconData PromotionalIconData;

	/// <summary>
	/// How many video bonuses are still available.
	/// </summary>
	public byte RemainingVideoBonuses;

	/// <summary>
	/// How many wooden chests are still available to the Player for the day (which are displayed under the navigation bar)
	/// </summary>
	public byte RemainingWoodenChestBonuses;

	/// <summary>
	/// How many out of spins wooden chest does the player still has
	/// </summary>
	public byte RemainingOutOfSpinsWoodenChestBonuses;

	/// <summary>
	/// How many slot wooden chest does the player still has
	/// </summary>
	public byte RemainingSlotWoodenChestBonuses;

	/// <summary>
	/// How many more hind Reveals are available to the Player.
	/// </summary>
	public byte RemainingStealHintRVCap;

	/// <summary>
	/// The bonus value the Player receives after watching an Incentivized offer.
	/// This is because different offers give different bonuses.
	/// </summary>
	public byte IncentivizedOfferSpinValue;

	/// <summary>
	/// The session number of the player.
	/// Player's login counter.
	/// </summary>
	public int SessionNumber;

    /// <summary>
    /// Jelly Id. A random number the server generated for the Player. 
    /// The important thing is that it is consistent for every session.
    /// </summary>
    public string JellyId;

    /// <summary>
    /// The player's IP address.
    /// </summary>
    public string IP;

	/// <summary>
	/// The generated name to show to the user if one wasn't supplied.
	/// </summary>
	public string GeneratedName = string.Empty;

	/// <summary>
	/// The number of seconds that are available until the current sale is over.
	/// </summary>
    public int RemainingSaleSecondsV34;

	/// <summary>
	/// Whether the premium store countdown on the top of the premium store is visible.

	/// This is used for the purpose of not notifying the player about out of today's sale offer.
	/// </summary>
    public bool IsPremiumStoreTimerVisible;

	/// <summary>
	/// Number of slot spins that Player can use before being limited
	/// </summary>
	public int SlotSpinTokens; 

    /// <summary>
    /// The premium package data for the Slot Token Premium package,
    /// in which the player should see when he is out of slot machine tokens.
    /// </summary>
    public ClientPremiumPackage SlotTokensPremiumPackage;

    /// <summary>
    /// The premium package data for the Spin Power up premium package,
    /// in which the player should see the spin power up informatioin.
    /// </summary>
    public ClientPremiumPackage SpinStorePremiumPackage;

    /// <summary>
    /// Network statistics information.
    /// </summary>
    public Statistics Statistics;

    /// <summary>
    /// The previsouly stored attack (or spin by the time response was recieved)  in the case of connection failure or logout.
    /// </summary>
    public SpinWheelResponse StoredAttackOrSteal;

    /// <summary>
    /// A-B test identifier for player.
    /// </summary>
    public string TestID;	

	/// <summary>
	/// A-B test variables for player.
	/// </summary>
	public ClientABVariables Variables;

    /// <summary>
    /// Client world versions which are relevant for this player
    /// </summary>
    public List<int> WorldVersions;

    /// <summary>
    /// The player's Wheel Economy
    /// </summary>
    public WheelEconomyData WheelEconomy;

	/// <summary>
	/// This string is set in the login request that is sent if the player's account
	/// is not connected to his FB ID. The player will get a generated name
	/// (for his later usage in the name minigame) if the request is not null.
	/// </summary>
	public string UserProfileNames;

    /// <summary>
    /// Creation date of the player, as a DateTime
    /// </summary>
    private DateTime _createDate;

	/// <summary>
	/// #Completed Islands Buckets Economy
	/// </summary>

	public int CompletedIslandsROIDays;
	public List<CompletedIslandEconomy> CompletedIslandEconomies;
	public int CurrentBucketCashAmount;
	public List<CompletedIslandData> CompletedIslandsData;
	public bool IPU;
	public int Oru;
	public int Or;

    /// <summary>
    /// Cache built from DynamicParameters on the first lookup; later changes to the array are not
    /// reflected.
    /// </summary>
    private Dictionary<string, string> _dynamicParameters;
	public OutOfSpinsFunnelComponentDataResponse[] OutOfSpinsFunnelData;

		/// <summary>
	///     Dictionaries containing the DynamicParameters and Attribution Data that are sent from the server.
	///     These are lazy initialized, so that the dictionaries are only created when they are actually required (which is most
	///     certainly never).
	/// </summary>
	private Dictionary<string, string> _attributionDataInternal;

	/// <summary>
	/// Defaults to true, so a reply without WEEnabled leaves it enabled.
	/// </summary>
	public bool WEEnabled = true;

	/// <summary>
    ///     The player's creation date
    /// </summary>
    public DateTime CreatedDate
    {
        // Returns default(DateTime) until RecalculateCreateDate parses a valid date.
        get { return this._createDate; }
    }

    /// <summary>
    ///     Initialize the lazy dictionaries DynamicParameters
    /// </summary>
    private void InitializeDynamicParameters()
    {
        // A null array still yields an empty dictionary, so every lookup then returns the default.
        if (this.DynamicParameters == null)
        {
            this._dynamicParameters = new Dictionary<string, string>();
        }
        else
        {
            // Pre-sized to the array length, so filling it needs no resizing.
            this._dynamicParameters = new Dictionary<string, string>(this.DynamicParameters.Length);
            foreach (var dynamicParameter in this.DynamicParameters)
            {
                // Add throws on a duplicate or null Name. A partly filled dictionary then stays
                // cached and is not rebuilt.
                this._dynamicParameters.Add(dynamicParameter.Name, dynamicParameter.Value);
            }
        }
    }

	/// <summary>
	/// Get a Dynamic Parameter by name. Returns defaultValue if the parameter is not found.
	/// </summary>
	/// <param name="name"></param>
	/// <param name="defaultValue"></param>
	/// <returns></returns>
    public string GetDynamicParameterByName(string name, string defaultValue = null)
    {
        // Lazy: the dictionary is built on the first lookup, not during deserialization.
        if (this._dynamicParameters == null)
        {
            this.InitializeDynamicParameters();
        }

        string value;
        // The lookup is case-sensitive under the default comparer, and a null name throws.
        if (!this._dynamicParameters.TryGetValue(name, out value))
        {
            // For example, an unknown name with no defaultValue returns null.
            return defaultValue;
        }

        return value;
    }

    /// <summary>
    ///     Sets the creation date. Makes sure that it is valid first ...
    /// </summary>
    public void RecalculateCreateDate()
    {
        // A null string leaves the creation date unchanged.
        if (this.CreatedDateUnformatted == null)
        {
            return;
        }
        
        // Expects day-month-year order: parts[0] is the day, parts[1] the month and parts[2] the
        // year.
        var parts = this.CreatedDateUnformatted.Split("-".ToCharArray());

        // Any count other than three, such as a single unsplit value, is ignored.
        if (parts.Length != 3)
        {
            return;
        }

        // Non-numeric parts throw FormatException, and an impossible day or month throws
        // ArgumentOutOfRangeException. The time is midnight with unspecified kind.
        this._createDate = new DateTime(Convert.ToInt32(parts[2]), Convert.ToInt32(parts[1]), Convert.ToInt32(parts[0]), 0, 0, 0);
    }

    
    /// <summary>
    ///     Returns AttributionData as a dictionary object.
    ///     The dictionary is lazy initialized from the array on first access.
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, string> AttributionDataDictionary
    {
        get
        {
            // Built once on first access; later changes to AttributionData are not reflected.
            if (this._attributionDataInternal == null)
            {
                if (this.AttributionData == null)
                {
                    // A null array caches an empty dictionary, which is not rebuilt if the array
                    // is set later.
                    this._attributionDataInternal = new Dictionary<string, string>();
                }
                else
                {
                    this._attributionDataInternal = new Dictionary<string, string>(this.AttributionData.Length);
                    foreach (var attributionData in this.AttributionData)
                    {
                        // Duplicate or null names throw here, as in the dynamic parameter cache.
                        this._attributionDataInternal.Add(attributionData.Name, attributionData.Value);
                    }
                }
            }

            return this._attributionDataInternal;
        }
    }

	/// <summary>
	/// verify whether response is valid
	/// </summary>
	/// <returns></returns>
    public override bool IsValid
    {
        // Same rule as FinishIslandResponse: an OK code without WheelEconomy still counts as
        // invalid.
        get {return base.IsValid && WheelEconomy != null;}
    }

    /// <summary>
    ///     returns list of all kinds of errors in the response
    /// </summary>
    /// <returns></returns>
    public List<string> GetErrors()
    {
        var errorsStrings = new List<string>();
        // A connection failure returns only that entry, even though IsValid ignores the flag.
        if (IsConnectionFailure)
        {
            errorsStrings.Add("Connection failure");
            return errorsStrings;
        }
        // The error code and a missing WheelEconomy are both reported when both apply, giving two
        // entries.
        if (ErrorCode != ErrorCodeType.OK)
        {
            errorsStrings.Add("Error code is " + ErrorCode);
        }
        if (WheelEconomy == null)
        {
            errorsStrings.Add("WheelEconomy is null");
        }
        // The list is empty exactly when there is no connection failure and IsValid is true.
        return errorsStrings;
    }
}
