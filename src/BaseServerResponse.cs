using System.Text;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.DataObjects;
using MideRel.Extensions;

/// <summary>
/// Holds the fields shared by every server response. Derived responses add their payload and may
/// tighten IsValid.
/// </summary>
public class BaseServerResponse
{
    /// <summary>
    /// The ErrorCode to return.
    /// </summary>
    public ErrorCodeType ErrorCode;

    /// <summary>
    /// The State of the player, such as his balance, name etc.
    /// </summary>
    public Player PlayerState;

    /// <summary>
    /// An array of news that have to do with the player. 
    /// </summary>
    public NewsItem[] News;

    /// <summary>
    /// The player's Island object. This is the player's main asset,
    /// it represents his child in the game from a Tamagotchi point of view.
    /// </summary>
    public PlayerIsland Island;

    /// <summary>
    /// The number of seconds missing for the next time the player could attain a free spin.
    ///  
    /// </summary>
    public int NextSpinClaimSeconds;

    /// <summary>
    /// Used to increment the cache counter that holds all the requests for the purpose of storing and keeping it in sync with the server.
    /// The purpose was to keep it in sync in case of a connection failure after the server incremented the cache, but the client
    /// did not.
    /// </summary>
    public bool DidIncrementCacheIndex;

    /// <summary>
    ///   Contains incentivized offers that the player won.
    /// </summary>
    public TalviVoDuple[] IncentivizedResults;

    /// <summary>
    /// Only the error code decides validity here; subclasses may require further fields.
    /// </summary>
    public virtual bool IsValid
    {
		get { return this.ErrorCode == ErrorCodeType.OK; }
    }

    /// <summary>
    /// Independent of ErrorCode: setting this flag does not change IsValid.
    /// </summary>
    public virtual bool IsConnectionFailure { get; set; }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.AppendLine("BaseServerResponse:");
        sb.AppendLine("IsValid = " + IsValid);
        // PlayerState and Island are concatenated directly, so null values print as empty text.
        sb.AppendLine("PlayerState:\n" + PlayerState);
        sb.AppendLine("ErrorCode = " + ErrorCode);
        if(!News.IsNullOrEmpty())
        {
            sb.AppendLine("News:");
            foreach(var newsItem in News)
            {
                sb.AppendLine(newsItem.ToStringNullOk());
            }
        }
        sb.AppendLine("Island\n" + Island);
        sb.AppendLine("NextSpinClaimSeconds = " + NextSpinClaimSeconds);
        sb.AppendLine("DidIncrementCacheIndex = " + DidIncrementCacheIndex);
        if(!IncentivizedResults.IsNullOrEmpty())
        {
            sb.AppendLine("IncentivizedResults:");
            foreach(var incentivizedResult in IncentivizedResults)
            {
                sb.AppendLine(incentivizedResult.ToStringNullOk());
            }
        }
        sb.AppendLine("IsConnectionFailure = " + IsConnectionFailure);
        return sb.ToString();
    }
}
