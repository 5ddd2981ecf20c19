/*
 * Runs the powerup store popup. When enabled, it logs the opening, locks input to UI only and
 * hooks the view's close event. It then passes the manager's powerups to the view and plays the
 * opening sound. A close from the view's button or from the base class's close request logs
 * analytics and closes the view. The input lock taken on enable is released in Remove.
 */
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Views;
using PirateKings.Framework.Services;
using PirateKings.Input;
using PirateKings.Managers.Analytics;

namespace PirateKings.Framework.Mediators
{
    public class PowerupStoreMediator : BasePopupMediator<EmptyPopupData>
    {
        [Inject]
        public IPowerupManager PowerupManager { get; set; }
        
        [Inject]
        public PowerupStoreView View { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        private InputLockObject _inputLock;

        protected override void ClosePopupRequested()
        {
            OnViewCloseClicked();
        }

        protected override void Remove()
        {
            InputManager.UnlockInput(_inputLock);
        }

        public override void OnEnabled()
        {
            base.OnEnabled();

            JellyServiceLocator.TraceLogManager.WriteEntry("Power Up Store Opened", "Main");

            // The returned handle is kept in _inputLock so that Remove can release this same lock.
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Powerup Store", "Powerup Store Show", false));

            View.CloseClicked += OnViewCloseClicked;
            View.SetPowerups(PowerupManager.Powerups);

            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.PowerUpStoreOpen,false, .1f);
        }

        public override void OnDisabled()
        {
            base.OnDisabled();

            // OnEnabled adds this handler without removing it first, so it must be detached here
            // to keep one subscription across repeated enable cycles.
            View.CloseClicked -= OnViewCloseClicked;
        }

        private void OnViewCloseClicked()
        {
            AnalyticsManager.LogPowerUpStoreClose();

            CloseView(View);
        }
    } 
}
