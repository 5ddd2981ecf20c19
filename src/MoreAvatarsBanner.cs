/*
 * Drives an avatar-chest banner. It fills the images, label, price and buy-button state from the
 * avatar controller's chest data, loading remote images through the file cache. It rebuilds them
 * whenever a valid available-avatars list arrives, which it requests after a server language
 * change or when a non-duplicate avatar sequence starts. Buying locks all input, shows the loading
 * icon and a half-black background, then asks the avatar controller to buy. The response refreshes
 * cash, then either starts the avatar-received sequence and analytics or passes the shortfall to
 * the shop, then writes a trace entry and unlocks input. Opening the avatars side menu can also
 * spawn a first-avatar tutorial anchored to the buy button.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using MideRel.Extensions;
using MideRel.Utils;
using PirateKings;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.GUI.Darkbackground;
using PirateKings.Game.MyPirateAvatar.VisualBehaviours;
using PirateKings.GUI.MainMenu.MyPirates;
using PirateKings.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class MoreAvatarsBanner : MonoBehaviour
{
    private const string BUY_PIRATE_AVATAR_SUCCESS = "User SUCCESSFULLY bought Pirate Avatar, Cash: {0}, Pirate ID: {1}";
	private const string BUY_PIRATE_AVATAR_FAIL = "User FAILED to buy Pirate Avatar";

	[SerializeField] private Image _backgroundImage;
	[SerializeField] private Image _bannerImage;
	[SerializeField] private TextMeshProUGUI _labelText;
	[SerializeField] private TextMeshProUGUI _priceText;
	[SerializeField] private Image _buttonImage;
	[SerializeField] private Sprite _activeButtonImage;
	[SerializeField] private Color _activeButtonColor;
	[SerializeField] private Color _inactiveButtonImageColor;
	[SerializeField] private Color _inactiveButtonTextColor;
	[SerializeField] private Sprite _inactiveButtonImage;
	[SerializeField] private TextMeshProUGUI _buyButtonText;
	[SerializeField] private UnityEngine.UI.Button _button;

	[SerializeField] private PirateAvatarReceivedSequenceManager _avatarReceivedSequenceManager;
	[SerializeField] private FirstTimeAvatarTutorial _avatarTutorialPrefab;
	/// <summary>
	/// Input lock taken in BuyAvatar and held until HandlePurchaseResponse releases it, so the
	/// player cannot act while the purchase request is pending.
	/// </summary>
	private InputLockObject _lockAllInput;

	/// <summary>
	/// Resolved from the service locator on every access rather than cached.
	/// </summary>
	private CKMClient CkmClient
	{
		get { return JellyServiceLocator.CkmClient; }
	}

	private void Awake()
	{
		// Paired with the unsubscribe in OnDestroy.
		JellyServiceLocator.GameplayEventBus.ServerLanguageSet += OnServerLanguageSet;
	}

	private void Start()
	{
		// Removing before adding keeps at most one copy of this handler on the shared sequence
		// manager.
		_avatarReceivedSequenceManager.NonDuplicateAvatarSequenceStarted -= OnNonDuplicateAvatarSequenceStarted;
		_avatarReceivedSequenceManager.NonDuplicateAvatarSequenceStarted += OnNonDuplicateAvatarSequenceStarted;
		JellyServiceLocator.MainMenuInterface.SideMenuOpened += MainMenuInterfaceOnSideMenuOpened;
	}

	private void OnServerLanguageSet(SetLanguageResponse response)
	{
		// The response content is ignored; a language change only triggers a fresh list request.
		GetAvailablePirateAvatarsList();
	}

	private void GetAvailablePirateAvatarsList()
	{
		CkmClient.GetAvailablePirateAvatarsList(OnAvailablePirateAvatarsResponseReceived);
	}

	private void MainMenuInterfaceOnSideMenuOpened(PirateKings.GUI.MainMenu.MainMenuStateType mainMenuStateType)
	{
		if (mainMenuStateType == PirateKings.GUI.MainMenu.MainMenuStateType.MyPirateAvatarsOpened)
		{
			StartTutorialIfNeeded();
		}
	}

	private void StartTutorialIfNeeded()
	{
		// Shown only outside another tutorial and while the player owns at most two avatars:
		// owning 2 shows it, owning 3 does not. A new instance is created on every qualifying menu
		// opening.
		var showTutorial = !TutorialManager.Instance.InTutorial && JellyServiceLocator.PirateAvatarsInventory.OwnedAvatarCount <= 2;
		if (showTutorial)
		{
			var tutorial = Instantiate(_avatarTutorialPrefab);
			tutorial.gameObject.transform.SetParent(transform.parent, false);
			// After SetParent the tutorial is the last child. With 5 children, index 5 - 2 = 3
			// places it just before the child at index 4.
			tutorial.gameObject.transform.SetSiblingIndex(transform.parent.childCount - 2); //below sidemenubar
			var tutorialPosition = _buttonImage.rectTransform.position;
			// Moves the anchor from the button's centre down by half its rect height, to the
			// bottom edge.
			tutorialPosition.y -= (_buttonImage.rectTransform.rect.height * 0.5f);
			// The buy button's onClick event is handed over, so the tutorial can react to the real
			// button press.
			tutorial.StartFirstAvatarTutorial(tutorialPosition, _button.onClick);
		}
	}

	public void Initialize()
	{
		// Uses the controller's cached CanBuyChest; a list response instead supplies its own flag
		// through OnAvailablePirateAvatarsResponseReceived.
		var isActive = JellyServiceLocator.PirateAvatarController.CanBuyChest;
		SetupImagesAndButtons(isActive);
	}

	private void SetupImagesAndButtons(bool active)
	{
		SetButtonActiveState(active);

		// Each setter below skips an empty URL or label, leaving whatever the banner showed
		// before.
		var chestData = JellyServiceLocator.PirateAvatarController.ChestButtonData;
		SetTopBackgroundImage(chestData.BgUrl);
		SetBannerImage(chestData.BannerUrl);
		SetLabel(chestData.Label);
		SetBuyButton(chestData);
		SetPrice(chestData.Price);
	}

	private void SetButtonActiveState(bool active)
	{
		_button.interactable = active;
		_buttonImage.sprite = active ? _activeButtonImage : _inactiveButtonImage;
		_button.image.color = active ? _activeButtonColor : _inactiveButtonImageColor;
		// Active text reuses the active image colour; only the inactive state has a separate text
		// colour.
		_buyButtonText.color = active ? _activeButtonColor : _inactiveButtonTextColor;
	}

	private void SetTopBackgroundImage(string bgUrl)
	{
		LoadAndSetImage(bgUrl, _backgroundImage); 
	}

	private void SetBannerImage(string bannerUrl)
	{
		LoadAndSetImage(bannerUrl, _bannerImage);
	}

	private void SetLabel(string label)
	{
		if (string.IsNullOrEmpty(label))
		{
			return;
		}

		_labelText.text = label;
	}

	private void SetBuyButton(PirateKings.Game.MyPirateAvatar.Response.BuyChestButton buyChestData)
	{
		if (!string.IsNullOrEmpty(buyChestData.BtnTxt))
		{
			_buyButtonText.text = buyChestData.BtnTxt;
		}

		LoadAndSetImage(buyChestData.BtnUrl, _buttonImage);
	}

	private void SetPrice(int price)
	{
		// N0 adds group separators and no decimals, e.g. 1500 becomes "1,500" in an en-US culture.
		// Zero or a negative price shows the localised word for free instead.
		var priceToShow = price.ToString("N0");
		if (price <= 0)
		{
			priceToShow = PirateKingStrings.SimpleWords.Free;
		}

		_priceText.text = priceToShow;
	}

	private void LoadAndSetImage(string url, Image image)
	{
		if (string.IsNullOrEmpty(url))
		{
			return;
		}

		ICoroutineService coroutineService = JellyServiceLocator.CoroutineService;
		// The coroutine runs on the shared coroutine service, not on this banner, so the callback
		// can arrive after the banner or its image has been destroyed; the check below guards
		// that.
		coroutineService.StartCoroutine(JellyServiceLocator.FileCacheManager.GetTexture(url, (texture, isLoaded) =>
		{
			if (isLoaded && texture != null)
			{
				if (image.gameObject == null || image.IsDestroyed())
				{
					return;
				}

				// Wraps the whole texture in a new sprite with a centred pivot.
				image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
					new Vector2(0.5f, 0.5f));
			}
		}, 5f));
	}

	public void OnBuyChestButtonGUI()
	{
		BuyAvatar();
	}

	private void BuyAvatar()
	{
		// InputMode.None with this object's name as the requester blocks all input until
		// HandlePurchaseResponse unlocks it.
		_lockAllInput = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name,
			"Lock input on buy avatar chest"));
		LoadingIcon.Instance.Show();
		StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.HalfBlack));
		JellyServiceLocator.PirateAvatarController.BuyAvatar(response =>
		{
			// The loading icon is hidden before the result is handled, on both success and
			// failure.
			LoadingIcon.Instance.Hide();
			HandlePurchaseResponse(response);
		});
	}

	private void HandlePurchaseResponse(BuyPirateAvatarResponse response)
	{
		// Cash is refreshed from the client's latest player image whether or not the purchase
		// succeeded.
		GUIManager.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash);
		if (response.IsValid)
		{
			OnValidAvatarPurchase(response);
			UpdateAvatarsCollected(response);
		} else
		{
			// Only the failure path clears the half-black background here; the valid path leaves
			// it set and moves on to the received sequence.
			StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None));
			var buyChestData = JellyServiceLocator.PirateAvatarController.ChestButtonData;
			// Shortfall passed to the shop, e.g. price 5000 with cash 3200 gives 1800.
			var missingAmmount = buyChestData.Price - CkmClient.LatestPlayerImage.Cash;
			ShopManager.Instance.CheckPurchaseResponse(response, missingAmmount, PopupTrigger.AvatarChest);
		}

		TraceLogPirateAvatarPurchase(response);
		// Runs on both branches, releasing the lock taken in BuyAvatar.
		JellyServiceLocator.InputManager.UnlockInput(_lockAllInput);
	}

	private void UpdateAvatarsCollected(BuyPirateAvatarResponse response)
	{
		// Nothing is recorded when the avatar is neither new nor reported as a duplicate.
		// Otherwise a new avatar reports PirateAvatar and a duplicate reports DuplicateAvatarId.
		if (!response.IsNew && response.DuplicateAvatarId.IsNullOrEmpty())
		{
			return;
		}
		var newAvatarId = response.IsNew ? response.PirateAvatar : response.DuplicateAvatarId;
		var avatarsCollected = new List<string> { newAvatarId };
		AnalyticsManager.UpdateAvatarsCollected(avatarsCollected);
	}

	private void OnValidAvatarPurchase(BuyPirateAvatarResponse response)
	{
		var sequenceData = PirateAvatarReceiveSequenceData.FromAvatarBoughtResponse(response);
		_avatarReceivedSequenceManager.StartPirateAvatarReceivedSequence(sequenceData);
		LogRecivedChest(sequenceData);
	}

	private void LogRecivedChest(PirateAvatarReceiveSequenceData sequenceData)
	{
		// The chest price is read from the current chest data at logging time, and both credit
		// totals take PirateCreditsAmount.
		var chest = new RecivedChest
		{
			PrizeType = AnalyticsManager.PrizeType.Avatar,
			PrizeAmount = 1,
			ChestID = sequenceData.ChestID,
			ChestType = sequenceData.ChestType.ToString(),
			ChestPrice = JellyServiceLocator.PirateAvatarController.ChestButtonData.Price,
			ChestTrigger = AnalyticsManager.GetChestTriggerFromOrigin(sequenceData.Origin),
			AvatarName = sequenceData.PirateAvatar,
			IsAvatarDuplicate = !sequenceData.IsNew,
			AvatarCreditsGained = sequenceData.CreditAdded,
			AvatarCreditsClaimed = sequenceData.PirateCreditsAmount,
			TotalAvatarCredits = sequenceData.PirateCreditsAmount
		};
		AnalyticsManager.LogReceivedChest(chest);
	}

	private void OnNonDuplicateAvatarSequenceStarted()
	{
		// Re-requests the list so the banner's price and buy state are rebuilt from the server
		// response.
		CkmClient.GetAvailablePirateAvatarsList(OnAvailablePirateAvatarsResponseReceived);
	}

	private void OnAvailablePirateAvatarsResponseReceived(GetAvailablePirateAvatarsListResponse response)
	{
		// A null or invalid response leaves the current banner untouched.
		if (response == null || !response.IsValid)
		{
			return;
		}

		// Promo assets are loaded into the controller before SetupImagesAndButtons reads
		// ChestButtonData from it.
		JellyServiceLocator.PirateAvatarController.LoadMyPirateSettingsPromoAssets(response);
		SetupImagesAndButtons(response.CanBuyChest);
	}

    private void TraceLogPirateAvatarPurchase(BuyPirateAvatarResponse response)
    {
        var message = BUY_PIRATE_AVATAR_FAIL;
        if (response.IsValid)
        {
            // The cash shown is the top menu's displayed value, not the client's player image.
            message = string.Format("The user received a pirate avatar: id: {0}, origin: {1}, price: {2}, current cash: {3}, isNew: {4}, credits added {5}, total credits {6}",
                response.PirateAvatar, response.Origin, JellyServiceLocator.PirateAvatarController.ChestButtonData.Price, GUIManager.Instance.TopMenuCash.CurrentCash, response.IsNew, response.CreditAdded, response.PirateCreditsAmount);
        }

        JellyServiceLocator.TraceLogManager.WriteEntry(message, "Main");
    }

    protected void OnDestroy()
    {
        // Removes both service-locator subscriptions added in Awake and Start, so these long-lived
        // events do not call into a destroyed banner.
        JellyServiceLocator.MainMenuInterface.SideMenuOpened -= MainMenuInterfaceOnSideMenuOpened;
        JellyServiceLocator.GameplayEventBus.ServerLanguageSet -= OnServerLanguageSet;
    }
}
