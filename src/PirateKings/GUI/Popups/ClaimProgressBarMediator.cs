/*
 * Binds the claim bar view to the shared IslandCashCollector. OnRegister wires view and collector
 * events, chooses the powered-up or the plain bar, and pushes the current gold state. A press
 * starts a claim, and either success or failure re-enables the button. Gold amount and percentage
 * updates flow from the collector through a ClaimDataSynchronizer into the view. OnRemove undoes
 * exactly what OnRegister subscribed.
 */
using MideRel;
using PirateKings.Assets.Scripts.Framework.Views.Powerups;
using PirateKings.Framework.Helpers;
using strange.extensions.mediation.impl;

namespace PirateKings.GUI.Popups
{
    /// <summary>
    /// Feeds the claim bar from the completed islands' gold bucket and claims the gold when its
    /// button is pressed.
    /// </summary>
    public class ClaimProgressBarMediator : Mediator
    {
        [Inject]
        public ClaimProgressBarView View { get; set; }

        [Inject]
        public ClaimProgressBarPowerupDecorator PowerupDecorator { get; set; }

        private ClaimDataSynchronizer _synchronizer;
        /// <summary>
        /// Cached at registration, so OnRemove disposes the decorator only if it was set up, even
        /// if the login data changes later.
        /// </summary>
        private bool _usesPowerups;

        /// <summary>
        /// Read fresh on each access; every caller works on the one shared collector instance.
        /// </summary>
        private IslandCashCollector Collector
        {
            get { return IslandCashCollector.Instance; }
        }

        public override void OnRegister()
        {
            // Created before the subscriptions below, which hand the collector this instance's
            // methods.
            _synchronizer = new ClaimDataSynchronizer(View);
            View.ClaimButtonPressed += OnClaimButtonPressed;
            View.BeforeShow += OnBeforeShow;
            Collector.UpdateGoldAmount += _synchronizer.UpdateGoldAmount;
            Collector.UpdateGoldPercentage += _synchronizer.UpdateGolPercentage;
            Collector.ClaimGoldSuccess += OnClaimGoldSuccess;
            Collector.ClaimGoldFailed += OnClaimGoldFailed;
            Collector.GoldPassedClaimThreshold += OnGoldPassedClaimThreshold;

            var login = LoginResponseContainer.LoginResponse;
            // Powerups need three things: the injected decorator, a login response, and its
            // powerups_enabled flag. If any is missing, the purchase button is hidden and the
            // plain bar is used.
            _usesPowerups = PowerupDecorator != null && login != null && login.Variables.powerups_enabled;
            if (_usesPowerups)
            {
                PowerupDecorator.SetTargetView(View, _synchronizer);
            }
            else
            {
                View.TurnOffPurchaseButton();
                View.TurnNonPoweredUpProgressBarOn();
            }
            // Pushes the current data and button state at once, so the bar is correct without
            // waiting for a collector event.
            _synchronizer.UpdateClaimBarData();
            OnGoldPassedClaimThreshold(Collector.CanClaim);
        }

        public override void OnRemove()
        {
            View.ClaimButtonPressed -= OnClaimButtonPressed;
            View.BeforeShow -= OnBeforeShow;
            var collector = Collector;
            if (collector != null)
            {
                // Same synchronizer instance and same methods, so these removals match the
                // delegates added in OnRegister.
                collector.UpdateGoldAmount -= _synchronizer.UpdateGoldAmount;
                collector.UpdateGoldPercentage -= _synchronizer.UpdateGolPercentage;
                collector.ClaimGoldSuccess -= OnClaimGoldSuccess;
                collector.ClaimGoldFailed -= OnClaimGoldFailed;
                collector.GoldPassedClaimThreshold -= OnGoldPassedClaimThreshold;
            }
            if (_usesPowerups)
            {
                PowerupDecorator.Dispose();
            }
        }

        private void OnBeforeShow()
        {
            _synchronizer.UpdateClaimBarData();
            UnityEngine.Debug.Log(string.Format("Gold bucket: ${0:N0} of ${1:N0}", Collector.CurrentGoldAmount, Collector.GetGoldCapacity()));
        }

        private void OnClaimButtonPressed()
        {
            if (!Collector.CanClaim)
            {
                return;
            }
            // Stays disabled until ClaimGoldSuccess or ClaimGoldFailed re-enables it, so a second
            // press cannot start another claim in the meantime.
            View.SetClaimButtonInterractable(false);
            Collector.ClaimGold();
        }

        private void OnClaimGoldSuccess(int amount)
        {
            UnityEngine.Debug.Log(string.Format("Claimed ${0:N0} of mined gold; cash {1:N0}", amount, JellyServiceLocator.CkmClient.LatestPlayerImage.Cash));
            // The bar empties with the claim animation; polling waits so it is not overwritten.
            Collector.PauseContinuousUpdates(View.ClaimAnimationTime);
            View.ShowClaimSuccessAnimation(View.ClaimAnimationTime);
            // Pushes the collector's post-claim amount, then refreshes the displayed cash from the
            // latest player image.
            _synchronizer.UpdateGoldAmount(Collector.CurrentGoldAmount);
            View.SetClaimButtonInterractable(true);
            GUIManager.Instance.UpdateCash(JellyServiceLocator.CkmClient.LatestPlayerImage.Cash);
        }

        private void OnClaimGoldFailed()
        {
            View.SetClaimButtonInterractable(true);
        }

        /// <summary>
        /// Also called once from OnRegister with CanClaim, which sets the initial button state.
        /// </summary>
        private void OnGoldPassedClaimThreshold(bool canClaim)
        {
            if (canClaim)
            {
                View.EnableClaimButton();
            }
            else
            {
                View.DisableClaimButton();
            }
        }
    }
}
