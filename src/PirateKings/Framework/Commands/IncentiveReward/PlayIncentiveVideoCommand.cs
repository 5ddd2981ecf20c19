/*
 * Plays a rewarded video and claims its reward from the server, keeping the command retained until
 * the outcome is settled. Execute checks video availability and the main-screen cap, locks input,
 * subscribes to video events, shows the background and loader, starts playback one frame later and
 * arms a timeout. A fully watched video triggers a claim chosen by placement; each server callback
 * validates the response, retries on backoff, applies the prize and releases. Show failure, an
 * incomplete video, an invalid response or the timeout fail instead. Both paths end in
 * DismissCommandElements, which stops the timeout, hides the loader, unlocks input and
 * unsubscribes.
 */
using System.Collections;
using MideRel;
using MideRel.Logs;
using PirateKings.Framework.Services;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using PirateKings.Managers.Analytics;
using UnityEngine;
using strange.extensions.command.impl;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Managers.IncentiveManager;
using PirateKings.Framework.Signals.Popups;
using Assets.Scripts.Web_Service.ServerObjects.Responses;

namespace PirateKings.Framework.Commands.IncentiveReward
{
	public class PlayIncentiveVideoCommand : Command
	{
		[Inject]
		public ICoroutineService CoroutineService {get;set;}
		
		[Inject]
		public IPopupManager PopupManager {get;set;}
		
		[Inject]
		public IIncentiveManager IncentiveManager {get;set;}
		
		[Inject]
		public CKMClient CkmClient { set; get; }
		
		[Inject]
		public GUIManager GuiManager { set; get; }

		[Inject]
		public AudioManager AudioManager { set; get; }

		[Inject]
		public PlayIncentiveVideoSignal PlayVideoSignal { get; set; }
		
		[Inject]
		public SlotMachine SlotMachine { get; set; }
		
		/// <summary>
		/// Passed to every simple text popup this command shows.
		/// </summary>
		private const int MESSAGE_SHOW_TIME = 3;
		/// <summary>
		/// Backoff responses allowed a retry; the next backoff is judged as an ordinary response.
		/// </summary>
		private const int BACKOFF_RETRIES_COUNT = 3;
		/// <summary>
		/// Delay given to CoroutineService.WaitFor before TimeOut runs.
		/// </summary>
		private const int COMMAND_TIMEOUT_TIME = 7;
		
		/// <summary>
		/// Handle from LockAllInput, needed to undo exactly that lock in ReleaseInputLock.
		/// </summary>
		private InputLockObject _inputLock;
		/// <summary>
		/// Counts backoff responses across both claim kinds; chest claims send it, so the first
		/// claim carries 0 and each retry the count so far.
		/// </summary>
		private int _backoffCounter;
		/// <summary>
		/// Set once the video closes so a later TimeOut does nothing.
		/// </summary>
		private bool _videoClosed;
		/// <summary>
		/// Turned off for the out-of-spins trigger, where this command shows no background and so
		/// must not hide one.
		/// </summary>
		private bool _shouldHideBackground = true;
		private Coroutine _timeOutCoroutine;
		
		public override void Execute()
		{
			// Retained because the outcome arrives later through video and server callbacks.
			Retain();
			
			var videoAvailable = CheckIfVieoAbilable();
			
			// Fails before any input lock or subscription is made.
			if (!videoAvailable)
			{
				Fail();
				return;
			}
			
			LockAllInput ();
			
			SubscribeOnVideoManagerEvents();
			SubscribeToOnRewardedVideoShowFailEvent();
			
			CoroutineService.StartCoroutine(PlayVideoWithBackgourndAndLoader());
			// The timeout covers only playback: OnVideoClosed stops it, so the server claim is not
			// bounded by it.
			_timeOutCoroutine = CoroutineService.WaitFor(TimeOut, COMMAND_TIMEOUT_TIME);
		}
		
		private bool CheckIfVieoAbilable()
		{
			// Both must hold; the cap checked is the main-screen one, whatever the placement.
			var isVideoAvailable = IncentiveManager.IsVideosAvailable;
			var isUserHaveMoreVideos = !IncentiveManager.ReachedMainscreenRVMaxCap;
			var canPlayVideo = isVideoAvailable && isUserHaveMoreVideos;
			return canPlayVideo;
		}
		
		private IEnumerator PlayVideoWithBackgourndAndLoader()
		{
			// With no popup manager, playback still starts, just without background or loader.
			if(PopupManager != null)
			{
				SetBackground();
				PopupManager.ShowLoader();
			}
			
			// One frame passes between showing the background and loader and starting the video.
			yield return null;
			
			PlayVideo();
		}
		
		private void PlayVideo()
		{
			// The placement's enum name is the string handed to the incentive manager.
			var placement = PlayVideoSignal.Placement;
			IncentiveManager.PlayVideo(placement.ToString());
		}

		private void TimeOut()
		{
			// Guards against the timeout running after a close was recorded.
			if (_videoClosed)
				return;

			Debugger.Log("No Video Closed event received for PlayIncentiveVideoCommand, resulting in Timeout", Debugger.LogLevelType.Error);
			GuiManager.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure, false, MESSAGE_SHOW_TIME);
			Fail();
		}

		private void HideBackground()
		{
			if(_shouldHideBackground == false)
				return;

			PopupManager.HideBackground();
		}

		#region Input Methods
		private void LockAllInput()
		{
			_inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, "Watch Free Video", "Watch video", false));
		}
		
		private void ReleaseInputLock()
		{
			JellyServiceLocator.InputManager.UnlockInput(_inputLock);
		}
		#endregion
		
		#region Events managment
		private void SubscribeOnVideoManagerEvents()
		{
			// Each handler is removed before being added so repeated subscription leaves one copy.
			IncentiveManager.RewardedVideoClosed -= OnVideoClosed;
			IncentiveManager.RewardedVideoClosed += OnVideoClosed;
			
			IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
			IncentiveManager.VideoWatchedCompletely += OnVideoWatchedCompletely;
		}

		private void SubscribeToOnRewardedVideoShowFailEvent()
		{
			IncentiveManager.RewardedVideoShowFailEvent += OnRewardedVideoShowFailEvent;
		}
		
		private void UnsubscriveFromVideoManagerEvents()
		{
			IncentiveManager.RewardedVideoClosed -= OnVideoClosed;
			
			IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
		}
		
		private void UnubscribeToOnRewardedVideoShowFailEvent()
		{
			IncentiveManager.RewardedVideoShowFailEvent -= OnRewardedVideoShowFailEvent;
		}
		#endregion
		
		#region Mediator Callbaks
		
		/// <summary>
		/// Show failure fails the command, so the background is hidden and the daily bonus
		/// button is restored.
		/// </summary>
		private void OnRewardedVideoShowFailEvent(SupersonicError obj)
		{
			GuiManager.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure, false, MESSAGE_SHOW_TIME);
			Fail();
		}
		
		// this means tell us a video was closed, it doesn't mean we saw all of it.
		private void OnVideoClosed(bool gotVideoCompletedCallback)
		{
			// Stopped first: once the video has closed, the timeout no longer applies.
			CoroutineService.StopCoroutine(_timeOutCoroutine);
			_videoClosed = true;

			if (AudioManager != null)
				AudioManager.RestorePreviousMusicVolume();

			// A completed video is finished through OnVideoWatchedCompletely and the server claim,
			// so nothing more happens here.
			if (gotVideoCompletedCallback) return;
			
			// this is when we did not actually see the entire video, 
			// - not a failure, but nothing to report.
			JellyServiceLocator.TraceLogManager.WriteEntry("Timeout video - Did not watch entire video");

			if (GuiManager != null)
			{
				GuiManager.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.FailedIncentiveReward, false, MESSAGE_SHOW_TIME);
			}
			AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger);
			Fail();
		}

		private void OnVideoWatchedCompletely(int watchedVideosCount, SupersonicPlacement placement)
		{
			// The count and placement arguments are unused; the claim uses the signal's placement.
			OnVideoWatchedCompletelyLogs();
			
			// First claim attempt, sent with a backoff counter of 0.
			RequestVideoOffer();
		}
		
		private void OnReceiveDailyBonusRVServerCallback(VideoBonusClaimResponse response)
		{
			var isResponseValid = CheckIfResponseValid(response);
			
			// An invalid response has already been retried or failed inside CheckIfResponseValid.
			if(isResponseValid == false)
				return;

			AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger, response.TotalVideosWatched, response.AdProvider, true, response.RemainingVideoBonuses);

			// The remaining count is stored for the placement the server reports, cast to the
			// local enum.
			IncentiveManager.UpdateRemaningVideosToday(response.RemainingVideoBonuses, (RewardedVideoPlacementType)response.PlacementType);
			
			HideBackground();
			
			// The reward is a slot machine spin in the RV free-spin button state.
			SlotMachine.TapSpin(true, SlotMachineButton.ButtonState.RVFreeSpin);
			
			Release();
		}
		
		private void OnDailyBounsRVFail()
		{
			// Only the daily bonus placement restores its slot machine button when the command
			// fails.
			if(PlayVideoSignal.Placement != RewardedVideoPlacementType.DailyBonusRV)
				return;

			 SlotMachine.ShowAndUpdateButton();
		}
		
		private void OnReceiveWoodenChestServerCallback(VideoBonusClaimResponse response)
		{
			var isResponseValid = CheckIfResponseValid(response);
			
			if(isResponseValid == false)
				return;
			
			// Remaining count, analytics and both chest logs are recorded before the chest popup
			// opens with the full response.
			IncentiveManager.UpdateRemaningVideosToday (response.RemainingVideoBonuses, (RewardedVideoPlacementType)response.PlacementType);
			
			AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger, response.TotalVideosWatched, response.AdProvider, true, response.RemainingVideoBonuses);
			LogRecivedChest (response.Prize);
			TraceLogRecivedChest(response.Prize);

			HideBackground();
			GuiManager.ShowIncentiveChestPopup(response);
			
			Release();
		}
		
		private bool CheckIfResponseValid(VideoBonusClaimResponse response)
		{
			// Worked example: backoff responses 1, 2 and 3 each schedule a retry, after 1, 2 and 3
			// seconds; the fourth raises the counter to 4, above 3, and is judged by the validity
			// check below.
			if (response.ErrorCode == ErrorCodeType.Backoff)
			{
				_backoffCounter++;
				if (_backoffCounter <= BACKOFF_RETRIES_COUNT)
				{
					CoroutineService.StartCoroutine(RetryRequest());
					return false;
				}
			}
			Debugger.Log("Incentive server callback: " + response, Debugger.LogLevelType.Log);
			// Valid only when flagged valid and carrying a prize; anything else shows a connection
			// failure, logs the end of the incentive and fails.
			if (response.IsValid && response.Prize != null)
			{
				return true;
			}

			Debugger.Log("Got invalid Incentive server response!", Debugger.LogLevelType.Log);
			
			GuiManager.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure, false, MESSAGE_SHOW_TIME);
			AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger);	
			Fail();
			
			return false;
		}
		
		private bool CheckIfResponseValid (Assets.Scripts.Web_Service.ServerObjects.Responses.VideoStealIslandHintResponse response)
		{
			// Same backoff rule as the chest overload, sharing the same counter.
			if (response.ErrorCode == ErrorCodeType.Backoff)
			{
				_backoffCounter++;
				if (_backoffCounter <= BACKOFF_RETRIES_COUNT)
				{
					CoroutineService.StartCoroutine(RetryRequest());
					return false;
				}
			}
			Debugger.Log("Incentive server callback: " + response, Debugger.LogLevelType.Log);
			// Here the required payload is the steal hint instead of a prize.
			if (response.IsValid && response.StealHint != null)
			{
				return true;
			}
			
			Debugger.Log("Got invalid Incentive server response!", Debugger.LogLevelType.Log);
			
			GuiManager.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ConnectionFailure, false, MESSAGE_SHOW_TIME);
			AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger);	
			Fail();
			
			return false;
		}
		
		private IEnumerator RetryRequest()
		{
			// WaitForSeconds with the counter makes the delay grow by a second per retry: 1, 2,
			// then 3 seconds, 6 in total.
			yield return new WaitForSeconds(_backoffCounter);
			Debugger.Log("VideoBonusClaimResponse backoff retry: " + _backoffCounter, Debugger.LogLevelType.Log);
			
			// Resends the claim for the same placement; chest claims now carry the raised counter.
			RequestVideoOffer();
		}
		
		private void RequestVideoOffer()
		{
			// Main-screen, bottle and out-of-spins claims share the wooden chest callback; daily
			// bonus has its own; steal requests a hint and sends no counter.
			switch (PlayVideoSignal.Placement)
			{
			case RewardedVideoPlacementType.MainscreenRV:
			case RewardedVideoPlacementType.BottleRV:
				// The spin bottle's video claims like the free chest's (else the command stayed retained).
				// The counter is sent with the claim so the server can see which retry this is; it
				// is 0 on the first try.
				CkmClient.ReceiveVideoOfferChest(_backoffCounter, PlayVideoSignal.Placement, OnReceiveWoodenChestServerCallback);
				break;
				
			case RewardedVideoPlacementType.DailyBonusRV:
				CkmClient.ReceiveVideoOfferChest(_backoffCounter, PlayVideoSignal.Placement, OnReceiveDailyBonusRVServerCallback);
				break;
				
			case RewardedVideoPlacementType.OutOfSpinsRV:
				// Only this placement also sends the funnel index from the signal.
				CkmClient.ReceiveVideoOfferChest(_backoffCounter, PlayVideoSignal.Placement, OnReceiveWoodenChestServerCallback, PlayVideoSignal.OutOfSpinFunnelIndex);
				break;
				
			case RewardedVideoPlacementType.StealRV:
				CkmClient.ReceiveVideoOfferStealIslandHint(OnReceiveIslandStealHint);
				break;
				
			default:
				// An unknown placement is only logged.
				Debugger.Log("Invalid Video Placement type", Debugger.LogLevelType.Log);
				break;
			}
		}

		private void OnReceiveIslandStealHint(Assets.Scripts.Web_Service.ServerObjects.Responses.VideoStealIslandHintResponse response)
		{
			var isResponseValid = CheckIfResponseValid (response);
			
			if(isResponseValid == false)
				return;
			
			// No total watched count is reported for steal hints; the remaining cap is narrowed to
			// a byte for analytics.
			AnalyticsManager.LogIncentiveEnd(PlayVideoSignal.Trigger, null, response.AdProvider, true, (byte)response.RemainingStealHintRVCap);
			// Unlike the chest callbacks, the remaining count is stored under the signal's
			// placement.
			IncentiveManager.UpdateRemaningVideosToday(response.RemainingStealHintRVCap, PlayVideoSignal.Placement);
			JellySingletonHolder<ActionPopupManager, ActionPopupManager>.Instance.Hide();
			HideBackground();

			// The hint's island index selects both the island to sink and the steal button to
			// hide.
			int i = response.StealHint.IslandIndex;

			JellySingletonHolder<IslandManager, IslandManager>.Instance.StealIslands[i].SinkIsland(false, 3);

			CoroutineService.StartCoroutine (JellySingletonHolder<GUIManager, GUIManager>.Instance.HideStealButton (i));
			Release();
		}
		#endregion

		#region Set background
		private void SetBackground()
		{
			// For the out-of-spins trigger neither step applies a background: none is shown and
			// the later hide is switched off.
			CheckIfToShowBackground();
			
			CheckIfToSetBackgroundNotToColse();
		}
		
		private void CheckIfToShowBackground()
		{
			if(PlayVideoSignal.Trigger == IncentiveTrigger.OutOfSpins)
				return;
			
			PopupManager.ShowBackground(StrangeUguiDarkBackgrounds.BackgroundType.HalfBlack);
		}
		
		private void CheckIfToSetBackgroundNotToColse()
		{
			if(PlayVideoSignal.Trigger == IncentiveTrigger.OutOfSpins)
			{
				_shouldHideBackground = false;
				return;
			}
		}
		#endregion
		
		#region Command flow control methods
		/// <summary>
		/// Used by the three successful server callbacks after the prize has been applied.
		/// </summary>
		public override void Release()
		{
			base.Release();
			
			DismissCommandElements();
		}
		
		public override void Fail()
		{
			base.Fail();
			
			HideBackground();
			
			OnDailyBounsRVFail();
			
			DismissCommandElements();
		}
		
		private void DismissCommandElements()
		{
			// Stopping the timeout here keeps it from failing a command that already ended.
			CoroutineService.StopCoroutine(_timeOutCoroutine);
			
			PopupManager.HideLoader ();
			ReleaseInputLock ();
			UnsubscriveFromVideoManagerEvents ();
			UnubscribeToOnRewardedVideoShowFailEvent();
		}
		#endregion
		
		#region Logs
		private void OnVideoWatchedCompletelyLogs()
		{
			JellyLog.Log("[IncentiveManager] Video watched completely, updating count\nCurrent count {0}", LogLevelType.Trace, IncentiveManager.VideosCompleted);
			
			JellyServiceLocator.TraceLogManager.WriteEntry("IncentiveManager: Watched entire video");
		}
		#endregion
		
		#region Analytics
		private void LogRecivedChest(ChestPrizeResponse response)
		{
			// Every prize from these claims is logged as a wooden chest triggered by a video ad;
			// ChestID takes the response's received total.
			RecivedChest recivedChest;	
			recivedChest = new RecivedChest
			{
				PrizeType = (AnalyticsManager.PrizeType)response.PrizeType,
				PrizeAmount = response.Amount,
				ChestID = response.TotalReceived,
				ChestType = AnalyticsManager.ChestType.Wooden.ToString(),
				ChestPrice = null,
				ChestTrigger = AnalyticsManager.ChestTrigger.VideoAd
			};
			
			// A bundled avatar purchase overrides the prize type; claimed and total avatar credits
			// both take PirateCreditsAmount.
			if(response.BuyChestResponse != null)
			{
				recivedChest.PrizeType = AnalyticsManager.PrizeType.Avatar;
				recivedChest.AvatarName = response.BuyChestResponse.PirateAvatar;
				recivedChest.IsAvatarDuplicate = !response.BuyChestResponse.IsNew;
				recivedChest.AvatarCreditsGained = response.BuyChestResponse.CreditAdded;
				recivedChest.AvatarCreditsClaimed = response.BuyChestResponse.PirateCreditsAmount;
				recivedChest.TotalAvatarCredits = response.BuyChestResponse.PirateCreditsAmount;
			}
			
			AnalyticsManager.LogReceivedChest(recivedChest);
		}
				
		public void TraceLogRecivedChest(ChestPrizeResponse response)
		{
			var prizeType = (AnalyticsManager.PrizeType)response.PrizeType;
			
			// Currency prizes log the updated balance, avatar prizes log the avatar details, and
			// any other type only writes to the Unity console.
			switch (prizeType)
			{
			case AnalyticsManager.PrizeType.Cash:
			case AnalyticsManager.PrizeType.Spins:
			case AnalyticsManager.PrizeType.Stars:
			case AnalyticsManager.PrizeType.Shields:
			case AnalyticsManager.PrizeType.Bonus_Coins:
				var updatedAmount = TraceLogGetUpdatedAmount(prizeType, response.Amount);
				TraceLogPrizeNotAvatar(response, updatedAmount);
				break;
				
			case AnalyticsManager.PrizeType.Avatar:
			case AnalyticsManager.PrizeType.SpecialAvatar:
				TraceLogPrizeAvatar(response.BuyChestResponse);
				break;
				
			default:
				UnityEngine.Debug.Log("Not valid chest prize");
				break;
			}
		}
		
		private int TraceLogGetUpdatedAmount(AnalyticsManager.PrizeType prizeType, int? bounsCoinsAmount)
		{
			var currentPlayerImage = CkmClient.LatestPlayerImage;
			// -1 is returned for avatar types, unknown types and bonus coins with no amount.
			var updatedAmount = -1;
			switch (prizeType)
			{
			case AnalyticsManager.PrizeType.Shields:
				updatedAmount = currentPlayerImage.Shields;
				break;
				
			case AnalyticsManager.PrizeType.Bonus_Coins:
				// Adds the prize to the current coin count, e.g. 40 coins and a prize of 10 give
				// 50; a null amount gives -1.
				var bounsCoinBeforeUpdate = bounsCoinsAmount != null ? SlotMachine.CoinCount + bounsCoinsAmount.Value : (int?)null;
				updatedAmount = bounsCoinBeforeUpdate != null ? bounsCoinBeforeUpdate.Value : -1;
				break;
				
			case AnalyticsManager.PrizeType.Cash:
				updatedAmount = currentPlayerImage.Cash;
				break;
				
			case AnalyticsManager.PrizeType.Spins:
				updatedAmount = currentPlayerImage.Spins;
				break;
				
			case AnalyticsManager.PrizeType.Stars:
				updatedAmount = currentPlayerImage.RankPoints;
				break;
				
			case AnalyticsManager.PrizeType.Avatar:
			case AnalyticsManager.PrizeType.SpecialAvatar:
				break;
				
			default:
				UnityEngine.Debug.Log("Not valid chest prize");
				break;
			}
			
			return updatedAmount;
		}
		
		private void TraceLogPrizeNotAvatar(ChestPrizeResponse response, int updatedAmount)
		{
			var message = string.Format("Video watched completely, source: {0}, prizeType: {1}, prize amount: {2}, updated amount {3}", PlayVideoSignal.Trigger, (AnalyticsManager.PrizeType)response.PrizeType, response.Amount, updatedAmount);
			
			JellyServiceLocator.TraceLogManager.WriteEntry(message);
		}
		
		private void TraceLogPrizeAvatar(BuyPirateAvatarResponse response)
		{
			// Total credits are logged as PirateCreditsAmount plus CreditAdded, e.g. 20 + 5 = 25.
			var message = string.Format("The user received a pirate avatar: id: {0}, source: {1}, current cash {2}, isNew: {3}, credits added {4}, total credits {5}", response.PirateAvatar, PlayVideoSignal.Trigger, GuiManager.TopMenuCash.CurrentCash, response.IsNew, response.CreditAdded, response.PirateCreditsAmount + response.CreditAdded);
			
			JellyServiceLocator.TraceLogManager.WriteEntry(message);
		}

		#endregion
	}
}
