/*
 * Connects a claim progress bar view to the MinersSpeed (faster miners) powerup. SetTargetView
 * stores the view and a ClaimDataSynchronizer. It then subscribes to the view's purchase click,
 * the powerup event bus and the gameplay event bus, and sets the bar's first mode from the
 * powerup's state. A click opens the BuyFasterMiners popup if the shop lists the powerup's premium
 * item, and a failure message otherwise. MinersSpeed events lock the buttons before the purchase
 * animation, then switch to the powered-up bar, refresh claim data and animate the purchase button
 * away. Dispose unsubscribes from the view stored by SetTargetView, so it expects that call to
 * have happened.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Helpers;
using PirateKings.Framework.Services;
using PirateKings.Game.Events;
using System;
using strange.extensions.injector.api;

namespace PirateKings.Assets.Scripts.Framework.Views.Powerups {
    public class ClaimProgressBarPowerupDecorator : IDisposable {
        [Inject]
        public IPowerupsEventBus PowerupsEvents { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public IPowerupManager PowerupsManager { get; set; }

        /// <summary>
        /// The target view that every handler writes to. It stays unset until SetTargetView assigns
        /// it.
        /// </summary>
        private PirateKings.GUI.Popups.ClaimProgressBarView View { get; set; }

        private PirateKings.GUI.Popups.ClaimProgressBarView _view;

        /// <summary>
        /// Asked to refresh the claim bar data right after a MinersSpeed purchase succeeds.
        /// </summary>
        private ClaimDataSynchronizer _claimDataSynchronizer;

        public ClaimProgressBarPowerupDecorator() {
            
        }

        public void Dispose() {
            UnsubscribeFromGameplaEvents();
            UnsubscribeFromViewEvents(View);
            UnsubscribeFromPowerupEvents();
        }

        /// <summary>
        /// Subscriptions come before SetInitialViewState, so the view is configured with its
        /// handlers already attached. Calling this again with the same view keeps one registration
        /// per handler.
        /// </summary>
        public void SetTargetView(global::PirateKings.GUI.Popups.ClaimProgressBarView view, ClaimDataSynchronizer claimDataSynchronizer) {
            View = view;
            _claimDataSynchronizer = claimDataSynchronizer;

            SubscribeToGameplayEvents();
            SubscribeToViewEvents(View);
            SubscribeToPowerupEvents();
            SetInitialViewState();
        }

        private void SubscribeToViewEvents(global::PirateKings.GUI.Popups.ClaimProgressBarView view) {
            // Removing a handler that is not attached does nothing, so remove-then-add leaves
            // exactly one registration however often this runs.
            view.PurchasePowerupButtonClicked -= OnPurchaseFasterMinersPowerupClicked;
            view.PurchasePowerupButtonClicked += OnPurchaseFasterMinersPowerupClicked;
        }

        private void UnsubscribeFromViewEvents(global::PirateKings.GUI.Popups.ClaimProgressBarView view) {
            view.PurchasePowerupButtonClicked -= OnPurchaseFasterMinersPowerupClicked;
        }

        private void SubscribeToPowerupEvents() {
            PowerupsEvents.PowerupSuccessfullyPurchased -= OnPowerupSuccessfullyPurchased;
            PowerupsEvents.PowerupSuccessfullyPurchased += OnPowerupSuccessfullyPurchased;

            PowerupsEvents.BeforePowerupAnimationBegins -= OnBeforePowerupAnimationBegins;
            PowerupsEvents.BeforePowerupAnimationBegins += OnBeforePowerupAnimationBegins;
        }

        private void UnsubscribeFromPowerupEvents() {
            PowerupsEvents.PowerupSuccessfullyPurchased -= OnPowerupSuccessfullyPurchased;
            PowerupsEvents.BeforePowerupAnimationBegins -= OnBeforePowerupAnimationBegins;
        }

        private void SubscribeToGameplayEvents() {
            JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialStateEntered -= OnCompletedIslandsTutorialStateEntered;
            JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialStateEntered += OnCompletedIslandsTutorialStateEntered;
        }

        private void UnsubscribeFromGameplaEvents() {
            JellyServiceLocator.GameplayEventBus.CompletedIslandsTutorialStateEntered -= OnCompletedIslandsTutorialStateEntered;
        }

        private void SetInitialViewState() {
            // The "as" cast yields null when the manager returns no powerup or a different type.
            // That case hides the purchase button and shows the regular bar.
            MinersSpeedPowerup fasterMiners = PowerupsManager.GetPowerUp(PowerupType.MinersSpeed) as MinersSpeedPowerup;
            if (fasterMiners == null) {
                View.TurnOffPurchaseButton();
                View.TurnNonPoweredUpProgressBarOn();
                return;
            }

            // An active powerup shows the powered-up bar with no button. An inactive one shows the
            // purchase button with its multiplier text: a Multiplier of 2 shows "x2".
            if (fasterMiners.IsActive) {
                View.TurnOffPurchaseButton();
                View.TurnPoweredUpProgressBarOn();
            } else {
                View.SetMultiplierText(fasterMiners.Multiplier);
                View.TurnOnPurchasePowerupButton();
                View.TurnNonPoweredUpProgressBarOn();
            }
        }

        private void OnPowerupSuccessfullyPurchased(PowerupType powerup) {
            // Purchases of other powerup types are ignored.
            if (powerup != PowerupType.MinersSpeed) {
                return;
            }

            View.PlayPickAxeExplosionEffect();
            View.TurnPoweredUpProgressBarOn();
            // The switch to powered-up mode comes first because the view's gold text and fill
            // setters target whichever bar is active at the time of the write.
            _claimDataSynchronizer.UpdateClaimBarData();

            HidePurchaseButton();
        }

        /// <summary>
        /// The callback runs when the view's animator reports that the hide animation ended. It
        /// then removes the button container and re-enables the claim button, which
        /// OnBeforePowerupAnimationBegins had disabled.
        /// </summary>
        private void HidePurchaseButton() {
            View.HidePurchaseButtonWithAnimation(() => {
                View.TurnOffPurchaseButton();
                View.SetClaimButtonInterractable(true);
            });
        }

        private void OnPurchaseFasterMinersPowerupClicked() {
            // The popup opens only when the powerup exists and its premium item is in the shop.
            // Otherwise the player sees the PurchaseFailure text.
            if (IsFasterMinersPackageExists()) {
                EmptyPopupData popupData = new EmptyPopupData();
                popupData.IsFxPopup = true;
                popupData.RequestedBackground = PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds.BackgroundType.HalfBlack;
                PopupManager.ShowPopup(PopupNamesType.BuyFasterMiners, popupData);
            } else {
                PopupManager.ShowTextMessage(PirateKingStrings.SimpleTextPopup.PurchaseFailure);
            }
        }

        /// <summary>
        /// Returns false for an unknown or wrongly typed powerup. Otherwise it checks the shop's
        /// PremiumItems dictionary for the powerup's PremiumItemID.
        /// </summary>
        private bool IsFasterMinersPackageExists() {
            MinersSpeedPowerup fasterMiners = PowerupsManager.GetPowerUp(PowerupType.MinersSpeed) as MinersSpeedPowerup;
            if (fasterMiners == null) {
                return false;
            }

            return ShopManager.Instance.PremiumItems.ContainsKey(fasterMiners.PremiumItemID);
        }

        private void OnBeforePowerupAnimationBegins(PowerupType powerup) {
            if (powerup != PowerupType.MinersSpeed) {
                return;
            }

            // Both buttons are locked for the length of the purchase animation. The claim button
            // is unlocked again in the HidePurchaseButton callback.
            View.SetPurchasePowerupButtonInterractable(false);
            View.SetClaimButtonInterractable(false);
            View.SwitchPurchaseButtonToEmpty();
        }

        /// <summary>
        /// PirateBought locks the purchase button. Only states whose enum value is greater than
        /// FasterPiratesBought unlock it. States in between leave it as it was.
        /// </summary>
        private void OnCompletedIslandsTutorialStateEntered(CompletedIslandsTutorial.TutorialStates state) {
            if (state == CompletedIslandsTutorial.TutorialStates.PirateBought) {
                View.SetPurchasePowerupButtonInterractable(false);
            }

            if (state > CompletedIslandsTutorial.TutorialStates.FasterPiratesBought) {
                View.SetPurchasePowerupButtonInterractable(true);
            }
        }
    }
}
