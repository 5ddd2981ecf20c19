/*
 * Drives the popup in which the player picks one friend to receive a shield. On register it hooks
 * the view's buttons and the gameplay bus's AddMatieClicked event. If FriendsManager.Friends is
 * empty it switches the view to its add-friends layout; otherwise it builds one ShieldGiftFriend
 * per friend, listens to each one's Selected event and disables sending until a pick is made.
 * Sending dispatches SendShieldSignal with the chosen friend's SecretKey, shows the sent view and
 * schedules ClosePopup after View.CloseAfterSendDelay. ClosePopup stops that timer, releases the
 * input lock, closes the view and reports the outcome to the event bus and analytics.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.DataTypes;
using UnityEngine;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Popups;
using PirateKings.GUI.SendShield;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Input;
using PirateKings.Managers.Friends;
using System.Collections.Generic;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
	public class SendShieldToFriendMediator : BasePopupMediator<EmptyPopupData>
	{
		/// <summary>
		/// Labels for _screenState, which ClosePopup passes to the screen-closed analytics event.
		/// </summary>
		private const string NO_FB_CONNECT = "NotFBConnect";
		private const string NO_FRIEND_PERMISSION = "NoPermissions";
		private const string NO_FRIENDS = "NoFriends";


		[Inject]
		public AudioManager SoundManager { get; set; }

		[Inject]
		public ICoroutineService CoroutineService { get; set; }

		[Inject]
		public SendFourthShieldSignal SendShieldSignal { get; set; }

		[Inject]
		public SendShieldToFriendView View { get; set; }

		[Inject]
		public IFriendsManager FriendsManager { get; set; }

		/// <summary>
		/// The friend whose Selected event fired last; its SecretKey is the signal payload on send
		/// and the analytics id on close.
		/// </summary>
		private ShieldGiftFriend _currentlySelectedFriend;
		private InputLockObject _inputLock;
		/// <summary>
		/// Handle of the delayed auto-close started after sending, kept so that ClosePopup can stop
		/// it.
		/// </summary>
		private Coroutine _waitingForCloseCoroutine;
		/// <summary>
		/// Set when send is clicked; decides whether ClosePopup reports a recipient and filter use.
		/// </summary>
		private bool _shieldSent;
		private bool _friendsListDisplayed;
		/// <summary>
		/// Stays null unless the friends list was empty at open, in which case it holds NO_FRIENDS.
		/// </summary>
		private string _screenState;

		/// <summary>
		/// The popup content is set up before input is locked to UI-only; OnRemove releases the
		/// lock again.
		/// </summary>
		public override void OnRegister()
		{
			base.OnRegister();
			SubscribeToViewEvents();
			SubscribeToAddMatiesClicked();
			SetInitialState();
			LockInput();
		}

		public override void OnRemove()
		{
			base.OnRemove();
			UnsubscribeFromViewEvents();
			UnsubscribeToAddMatiesClicked();
			UnlockInput();
		}

		private void LockInput()
		{
			// The returned lock object is the handle that UnlockInput must pass back.
			_inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(
				InputMode.UGuiOnly, "Send 4th Sield lock", "Lock input during popup", false));
		}

		private void UnlockInput()
		{
			JellyServiceLocator.InputManager.UnlockInput(_inputLock);
		}

		private void SubscribeToAddMatiesClicked()
		{
			// Removing before adding keeps a repeated subscribe from registering the handler
			// twice.
			JellyServiceLocator.GameplayEventBus.AddMatieClicked -= ClosePopupRequested;
			JellyServiceLocator.GameplayEventBus.AddMatieClicked += ClosePopupRequested;
		}

		private void SubscribeToViewEvents()
		{
			View.SendButtonClicked -= OnSendButtonClicked;
			View.SendButtonClicked += OnSendButtonClicked;

			View.CloseClicked -= OnCloseButtonClicked;
			View.CloseClicked += OnCloseButtonClicked;

			View.InviteFriendsButtonClicked -= OnInviteFriendsButtonClick;
			View.InviteFriendsButtonClicked += OnInviteFriendsButtonClick;
		}

		private void UnsubscribeFromViewEvents()
		{
			View.CloseClicked -= OnCloseButtonClicked;
			View.SendButtonClicked -= OnSendButtonClicked;
			View.InviteFriendsButtonClicked -= OnInviteFriendsButtonClick;
		}

		private void UnsubscribeToAddMatiesClicked()
		{
			JellyServiceLocator.GameplayEventBus.AddMatieClicked -= ClosePopupRequested;
		}

		private void SetInitialState()
		{
			_friendsListDisplayed = false;

			// An empty list skips list building, so no ShieldGiftFriend exists and nothing can be
			// selected.
			if (FriendsManager.Friends.Count <= 0)
			{
				_screenState = NO_FRIENDS;
				View.SwitchToAddMatiesView();

				return;
			}

			_friendsListDisplayed = true;

			FillFriendsList();

			// Send stays disabled until OnFriendSelected enables it.
			View.SetSendButtonInteractable(false);
		}

		protected override void ClosePopupRequested()
		{
			ClosePopup();
		}

		void OnCloseButtonClicked()
		{
			ClosePopup();
		}

		private void ClosePopup()
		{
			// Cancels the pending auto-close so it cannot fire a second close after this one.
			CoroutineService.StopCoroutine(_waitingForCloseCoroutine);
			UnlockInput();
			CloseView(View);

			string recievedShieldId = null;
			bool isFilteredByUserName = false;

			// The recipient id and filter flag are filled in only when a shield was sent;
			// otherwise analytics gets null and false.
			if (_shieldSent)
			{
				recievedShieldId = _currentlySelectedFriend.SecretKey;

				// A non-empty View.AppliedFilter at close time counts as the recipient having been
				// found through a name filter.
				if (!string.IsNullOrEmpty(View.AppliedFilter))
				{
					isFilteredByUserName = true;
				}
			}

			JellyServiceLocator.GameplayEventBus.ReportSendFourthShieldFlowFinished(_shieldSent);
			AnalyticsManager.LogShieldSendScreenClosed(recievedShieldId, isFilteredByUserName, _screenState);
		}

		private void FillFriendsList()
		{
			var friends = CreateFacebookFriendsList();
			View.InitializeFriendsList(friends);
		}

		private List<ShieldGiftFriend> CreateFacebookFriendsList()
		{
			var friendViews = new List<ShieldGiftFriend>();

			foreach (SimplePlayer friend in FriendsManager.Friends)
			{
				var friendView = new ShieldGiftFriend(friend);
				SubscribeToEvents(friendView);
				friendViews.Add(friendView);
			}
			return friendViews;
		}

		private void SubscribeToEvents(ShieldGiftFriend friend)
		{
			friend.Selected -= OnFriendSelected;
			friend.Selected += OnFriendSelected;
		}

		private void OnFriendSelected(ShieldGiftFriend selected)
		{
			// The previous pick is captured before it is overwritten so it can be deselected,
			// which keeps a single choice. For example, picking A and then B stores B and calls
			// A.Deselect().
			var lastSelected = _currentlySelectedFriend;

			_currentlySelectedFriend = selected;

			if (lastSelected != null)
			{
				lastSelected.Deselect();
			}

			// Send is enabled whenever a friend is held.
			View.SetSendButtonInteractable(_currentlySelectedFriend != null);
			SoundManager.PlayFX(AudioManager.SoundFXType.ShieldGainSuccess, false, 0f, 1f);
		}


		private void OnSendButtonClicked()
		{
			// Set before dispatch so that any later close, including the delayed one, reports the
			// send.
			_shieldSent = true;
			var selectedUserId = _currentlySelectedFriend.SecretKey;
			SendShieldSignal.Dispatch(selectedUserId);

			View.SwitchToShieldSentView();
			// After View.CloseAfterSendDelay the popup closes itself; the handle is stored so that
			// ClosePopup can cancel the timer.
			_waitingForCloseCoroutine = CoroutineService.WaitFor(() =>
			{
				ClosePopup();
			}, View.CloseAfterSendDelay);
		}

		private void OnInviteFriendsButtonClick()
		{
			// The popup closes first, and then GUIManager opens the friend invite flow with the
			// "nofriends" source tag.
			ClosePopup();
			JellySingletonHolder<GUIManager, GUIManager>.Instance.InviteFriends("nofriends");
		}
	}
}
