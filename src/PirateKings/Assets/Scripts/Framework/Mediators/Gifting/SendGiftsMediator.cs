/*
 * Drives a two-step gift-sending screen: the player picks a gift box, then friends, and the choice
 * is sent through GiftingManager. Registration fills the view with gift boxes, each image loaded
 * by its index, and with friends, or shows a no-friends state. The chosen box is kept in
 * _selectedGiftBox between OnGiftSelected and OnSendGiftsClicked, and ResetView clears it. The top
 * wood bar ribbon acts as back or close: OnGiftSelected lowers it while friends are chosen, and
 * going back to gift choice or disabling retracts it.
 */
using System.Collections.Generic;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Mediators.Leaderboard;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.GUI.TopWoodBar.Gifts;
using PirateKings.Game.Events;
using PirateKings.Managers.Caching;
using PirateKings.Managers.Friends;
using PirateKings.Managers.Gifting;
using UnityEngine;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using Web_Service.ServerObjects.DataObjects;
using strange.extensions.context.impl;
using PirateKings.Framework.Services;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Gifting
{
    public class SendGiftsMediator : Mediator
    {
        [Inject]
        public ITopWoodBar TopWoodBar { get; set; }
        [Inject]
        public SendGiftsView View { get; set; }
        [Inject]
        public IGiftingManager GiftingManager { get; set; }
        [Inject]
        public IFileCacheManager FileCacheManager { get; set; }

        [Inject]
        public IInjectionBinder InjectionBinder { get; set; }

        [Inject]
        public IGiftingEventBus GiftingEventBus { get; set; }

        [Inject]
        public ICoroutineService CoroutineService { get; set; }

        [Inject]
        public IFriendsManager FriendsManager { get; set; }

        /// <summary>
        /// Set by OnGiftSelected and read by OnSendGiftsClicked, so a send needs a gift selected
        /// since the last ResetView.
        /// </summary>
        private GiftBoxData _selectedGiftBox;
        
        public override void OnRegister()
        {
            base.OnRegister();
            
            View.GiftSelected += OnGiftSelected;
            View.SendGiftsClicked += OnSendGiftsClicked;
            View.GiftsSentMessageEnded += OnGiftsSentMessageEnded;
            // This bus handler lives until OnRemove, while the wood bar and AddMatie handlers are
            // added and removed with enable and disable.
            GiftingEventBus.GiftsScreenClosed += OnGiftsScreenClosed;

           

            // Gift boxes and friends are filled once, at registration, not on every enable.
            SetGiftBoxes();
            SetFriends();
        }

        private void OnGiftsScreenClosed()
        {
            ResetView();
        }

        private void OnGiftsSentMessageEnded(bool hasFriendsToSend)
        {
            // While the view reports friends still left to send to, the screen is left as it is.
            if (hasFriendsToSend)
            {
                return;
            }
            
            ResetView();

            if (GiftingManager.HasUnclaimedGifts)
            {
                // With unclaimed gifts waiting, the bus takes the player to the claim screen
                // instead of closing here.
                GiftingEventBus.ReportGiftsSentAndShouldGoToClaimScreen();
            }
            else
            {
                View.Close();
                // This close path does not log the analytics close event, unlike Close().
                CoroutineService.StartCoroutine(TopWoodBar.Close());
            }
        }

        public override void OnEnabled()
        {
            base.OnEnabled();

            TopWoodBar.RibbonButtonClicked += OnWoodBarRibbonClicked;
            // Removing before adding keeps a single handler even if OnEnabled runs twice without
            // OnDisabled.
            JellyServiceLocator.GameplayEventBus.AddMatieClicked -= OnAddMatieClicked;
            JellyServiceLocator.GameplayEventBus.AddMatieClicked += OnAddMatieClicked;
        }

        public override void OnDisabled()
        {
            base.OnDisabled();

            TopWoodBar.RibbonButtonClicked -= OnWoodBarRibbonClicked;
            JellyServiceLocator.GameplayEventBus.AddMatieClicked -= OnAddMatieClicked;
            // Disabling always retracts the ribbon, whatever state OnGiftSelected left it in.
            TopWoodBar.SetRibbonState(TopWoodBarRibbonState.Close);
        }

        private void OnSendGiftsClicked(List<string> friendIds)
        {
            GiftingManager.SendGift(_selectedGiftBox.Id, friendIds);
        }

        private void SetFriends()
        {
            // Emptiness is checked on FriendsManager's list, but the view is filled from
            // GiftingManager.GetAllFriends.
            if (FriendsManager.Friends.Count == 0)
            {
                View.ShowNoFriends();
                return;
            }
            
            var friends = GiftingManager.GetAllFriends();
            View.SetFriends(friends);
        }

        private void SetGiftBoxes()
        {
            var giftBoxes = GiftingManager.GetGiftBoxes();
            View.SetGiftBoxes(giftBoxes);

            // A loader is requested from the binder for each box, and the loop index i travels
            // with the request so the callback can place the sprite in the right slot.
            for (int i = 0; i < giftBoxes.Count; i++)
            {
                var giftBoxData = giftBoxes[i];
                var giftBoxImageLoader = InjectionBinder.GetInstance<GiftBoxImageLoader>();
                giftBoxImageLoader.LoadImageData(i, giftBoxData.ImageURL, OnImageLoaded);
            }
        }

        /// <summary>
        /// giftIndex is the loop index handed to LoadImageData in SetGiftBoxes.
        /// </summary>
        private void OnImageLoaded(Sprite image, int giftIndex)
        {
            View.SetGiftImage(giftIndex, image);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            GiftingEventBus.GiftsScreenClosed -= OnGiftsScreenClosed;
        }

        private void OnAddMatieClicked()
        {
            StartCoroutine(OnAddMatieClickedInternal());
        }

        private System.Collections.IEnumerator OnAddMatieClickedInternal()
        {
            GoToSelectGiftView();

            // The view first switches back to gift selection, then the whole screen closes half a
            // second later.
            yield return new UnityEngine.WaitForSeconds(.5f);

            Close();
        }

        private void OnWoodBarRibbonClicked()
        {
            // View.State is read after View.Reset(), so the branch sees whatever state Reset
            // leaves.
            ResetView();

            // While friends are being chosen the ribbon acts as back to gift choice; in any other
            // state it closes the screen.
            if (View.State == SendGiftsViewState.FriendSelection)
            {
                GoToSelectGiftView();
            }
            else
            {
                Close();
            }
        }

        private void GoToSelectGiftView()
        {
            View.GoToSelectGiftView();
            TopWoodBar.SetRibbonState(TopWoodBarRibbonState.Close);
        }

        private void Close()
        {
            View.Close();
            CoroutineService.StartCoroutine(TopWoodBar.Close());
            AnalyticsManager.LogGiftScreenClose();
        }
        
        private void ResetView()
        {
            _selectedGiftBox = null;
            View.Reset();
        }

        private void OnGiftSelected(int giftIndex)
        {
            var giftBoxes = GiftingManager.GetGiftBoxes();
            // The box list is fetched again and indexed by the view's index, so the index must be
            // in range; e.g. index 2 of a three-box list picks the third box.
            _selectedGiftBox = giftBoxes[giftIndex];
            AnalyticsManager.LogGiftSendScreenOpen(_selectedGiftBox.Id);
            
            // The lowered ribbon is the back control that OnWoodBarRibbonClicked handles during
            // friend selection.
            TopWoodBar.SetRibbonState(TopWoodBarRibbonState.Down);
        }
    }
}
