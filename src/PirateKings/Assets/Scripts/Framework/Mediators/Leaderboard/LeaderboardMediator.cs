/*
 * Runs the leaderboard panel under the top wood bar: wood bar buttons switch between two lists,
 * clicking an entry hides the panel and visits that player's island, and the ribbon, AddMatie or
 * close button return to the wheel. _selectedLeaderBoardType tracks the shown list, with None
 * meaning the panel was hidden for an island visit; closing resets it to Friends so the next
 * enable opens that list. _seenAllLists feeds the close analytics. View events are wired once at
 * registration, while wood bar and AddMatie handlers are added on enable and removed on disable.
 */
using System.Collections;
using System.Collections.Generic;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Views.Leaderboard;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework.Services;
using PirateKings.Input;
using UnityEngine;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using strange.extensions.injector.impl;
using strange.extensions.context.impl;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Managers.Friends;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Leaderboard
{
    public class LeaderboardMediator : Mediator
    {
        [Inject]
        public ITopWoodBar TopWoodBar { get; set; }

        [Inject]
        public LeaderboardView View { get; set; }

        [Inject]
        public LeaderboardDataManager LeaderboardDataManager { get; set; }

        [Inject]
        public OtherPlayerIslandManager OtherPlayerIslandManager { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        /// <summary>
        /// Set to true when the player switches list or is not logged in to Facebook; nothing in
        /// this class sets it back to false.
        /// </summary>
        private bool _seenAllLists;

        /// <summary>
        /// None marks that the panel was hidden for an island visit rather than showing a list.
        /// </summary>
        private LeaderBoardType _selectedLeaderBoardType = LeaderBoardType.Friends;
        /// <summary>
        /// Held only while SwitchLeaderBoard hides the old list and shows the new one.
        /// </summary>
        private InputLockObject _allInputLockObject;
        
        public override void OnRegister()
        {
            base.OnRegister();
            SubscribeToViewEvents();
        }

        public override void OnEnabled()
        {
            base.OnEnabled();
            
            SubscribeToTopWoodBarEvents();
            SubscribeToAddMatieClicked();

            // Each enable shows the stored list type, which is Friends unless it changed since the
            // last close.
            StartCoroutine(ShowLeaderBoard(_selectedLeaderBoardType));
        }

        private void SubscribeToViewEvents()
        {
            View.LeaderBoardItemClicked += ShowPlayerIsland;
            View.CloseButtonClicked += CloseLeaderboard;
        }

        private void SubscribeToAddMatieClicked()
        {
            // Remove then add keeps one handler; an AddMatie click is handled exactly like a
            // ribbon click, closing the leaderboard.
            JellyServiceLocator.GameplayEventBus.AddMatieClicked -= OnTopWoodBarRibbonButtonClicked;
            JellyServiceLocator.GameplayEventBus.AddMatieClicked += OnTopWoodBarRibbonButtonClicked;
        }
        private void ShowPlayerIsland(SimplePlayer player, int itemIndex)
        {
            // Clicks during a scene transition are ignored, so a visit cannot start
            // mid-transition.
            if (JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning)
            {
                return;
            }

            TopWoodBar.SetAllToggleButtonsOff();
            // With the type None, a later wood bar click re-activates the object before showing a
            // list, and CloseLeaderboard deactivates the object instead of animating the content
            // out.
            _selectedLeaderBoardType = LeaderBoardType.None;
            View.SetLeaderBoard(LeaderBoardType.None);

            if (TutorialManager.Instance != null)
                TutorialManager.Instance.OnCloseLeaderboard();

            StartCoroutine(View.HideContent(true));
            AnalyticsManager.LogLeaderboardViewIsland(player, itemIndex);
            OtherPlayerIslandManager.ShowIslandT(player, itemIndex);
            AchievementManager.OnVisitIsland();
        }

        public override void OnDisabled()
        {
            base.OnDisabled();
            UnSubscribeFromTopWoodBarEvents();

            JellyServiceLocator.GameplayEventBus.AddMatieClicked -= OnTopWoodBarRibbonButtonClicked;
        }

        private void SubscribeToTopWoodBarEvents()
        {
            TopWoodBar.RibbonButtonClicked         -= OnTopWoodBarRibbonButtonClicked;
            TopWoodBar.RibbonButtonClicked         += OnTopWoodBarRibbonButtonClicked;

            TopWoodBar.WoodbarButtonClicked         -= TopWoodBarButtonClicked;
            TopWoodBar.WoodbarButtonClicked         += TopWoodBarButtonClicked;
        }

        private void TopWoodBarButtonClicked(int buttonId)
        {
            // Button id 0 maps to enum value 0 and every other id to 1; e.g. id 3 gives 1.
            // Clicking the list already shown does nothing.
            var newLeaderBoardType = (LeaderBoardType) (buttonId == 0 ? 0 : 1);
            
            if (_selectedLeaderBoardType == newLeaderBoardType)
            {
                return;
            }

            // Any real change of list sets the flag later sent with LogLeaderboardClose.
            _seenAllLists = true;

            if (_selectedLeaderBoardType == LeaderBoardType.None)
            {
                // The object is made active again, since CloseLeaderboard deactivates it in the
                // None state.
                gameObject.SetActive(true);
                
                _selectedLeaderBoardType = newLeaderBoardType;

                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TopMenuShow);
                StartCoroutine(ShowLeaderBoard(newLeaderBoardType));
            }
            else
            {
                _selectedLeaderBoardType = newLeaderBoardType;
                StartCoroutine(SwitchLeaderBoard(newLeaderBoardType));
            }
        }

        private IEnumerator SwitchLeaderBoard(LeaderBoardType leaderBoardType)
        {
            // All input is locked while the old content hides and the new content shows, and
            // released only once both have finished.
            _allInputLockObject = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, "LeaderBoard", "Showing LeaderBoard", false));
            
            JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.TopMenuChange);
            
            // Yielding a nested enumerator makes the Unity coroutine wait for it to finish, so
            // hide and show run strictly in sequence.
            yield return View.HideContent(true);

            yield return ShowLeaderBoard(leaderBoardType);

            JellyServiceLocator.InputManager.UnlockInput(_allInputLockObject);
        }

        private IEnumerator ShowLeaderBoard(LeaderBoardType leaderBoardType)
        {
            AnalyticsManager.LogLeaderboardOpen();

            if (!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
            {
                _seenAllLists = true;
            }

            if (JellySingletonHolder<IslandNameView, IslandNameView>.Instance.IsOpen)
            {
                JellySingletonHolder<IslandNameView, IslandNameView>.Instance.Hide(false);
            }

            View.SetLeaderBoard(leaderBoardType);

            // The Friends list with an empty friend list shows the add-maties prompt; other lists
            // play the tutorial's click animation only for logged-in players.
            if (leaderBoardType == LeaderBoardType.Friends)
            {
                var noFriends = FriendsManager.Friends.Count == 0;
                
                if (noFriends)
                {
                    View.ShowAddMaties();
                }
            }
            else if (JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
            {
                TutorialManager.Instance.ShowClickLeaderboardAnimation();
            }

            yield return View.ShowContent();
        }

        private void OnTopWoodBarRibbonButtonClicked()
        {
            CloseLeaderboard();
        }

        private void CloseLeaderboard()
        {
            CoroutineService.StartCoroutine(TopWoodBar.Close());
            
            // In the None state ShowPlayerIsland already hid the content, so the object is just
            // deactivated; otherwise the content animates out.
            if (_selectedLeaderBoardType == LeaderBoardType.None)
            {
                gameObject.SetActive(false);
            }
            else
            {
                StartCoroutine(View.HideContent(false));
            }

            // Reset so the next OnEnabled opens the Friends list.
            _selectedLeaderBoardType = LeaderBoardType.Friends;

            LeaderboardData leaderBoardData = LeaderboardDataManager.LeaderboardData;

            // The close analytics event is skipped when no leaderboard data has been loaded.
            if (leaderBoardData != null)
            {
                LeaderboardPosition position = leaderBoardData.LeaderboardPosition;
                int globalRank = position.GlobalPosition;
                int friendsRank = position.FriendsPosition;
                
                AnalyticsManager.LogLeaderboardClose(globalRank, friendsRank, _seenAllLists);
            }
            
            if (TutorialManager.Instance != null)
                TutorialManager.Instance.OnCloseLeaderboard();

            // Every close ends by asking OtherPlayerIslandManager to return to the wheel.
            OtherPlayerIslandManager.ReturnToWheel();
        }

        private void UnSubscribeFromTopWoodBarEvents()
        {
            TopWoodBar.RibbonButtonClicked  -= OnTopWoodBarRibbonButtonClicked;
            TopWoodBar.WoodbarButtonClicked -= TopWoodBarButtonClicked;
        }
    }
}
