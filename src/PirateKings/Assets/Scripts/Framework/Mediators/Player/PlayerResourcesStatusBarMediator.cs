/*
 * Plays a sound effect whenever the player resources status bar view starts a claim animation or a
 * can't-claim-shield animation. Handlers are attached in OnRegister after the base registration
 * and detached in OnRemove. Each attach is preceded by a detach, so a repeated registration does
 * not double the sound.
 */
using PirateKings.Framework.DataTypes.Store;
using strange.extensions.mediation.impl;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Player
{
    public class PlayerResourcesStatusBarMediator : Mediator
    {
        [Inject]
        public AudioManager SoundManager { get; set; }

        [Inject]
        public PirateKings.Framework.Views.Player.PlayerResourcesStatusBarView View { get; set; }

        /// <summary>
        /// Does no setup; View and SoundManager arrive through the [Inject] property setters, so
        /// they are unset until injection completes.
        /// </summary>
        public PlayerResourcesStatusBarMediator()
        {
        }

        public override void OnRegister()
        {
            base.OnRegister();

            SubscribeToViewEvents();
        }

        public override void OnRemove()
        {
            base.OnRemove();

            UnsubscribeFromViewEvents();
        }

        private void SubscribeToViewEvents()
        {
            View.ClaimAnimationStart -= OnPlayerResourceClaimed;
            View.ClaimAnimationStart += OnPlayerResourceClaimed;

            View.CantClaimShieldAnimationStart -= OnCantClaimShieldAnimationStart;
            View.CantClaimShieldAnimationStart += OnCantClaimShieldAnimationStart;
        }
        
        private void UnsubscribeFromViewEvents()
        {
            View.CantClaimShieldAnimationStart -= OnCantClaimShieldAnimationStart;
            View.ClaimAnimationStart -= OnPlayerResourceClaimed;
        }

        private void OnCantClaimShieldAnimationStart()
        {
            SoundManager.PlayFX(AudioManager.SoundFXType.CantClaimShieldGift, false);
        }

        private void OnPlayerResourceClaimed(PlayerResourceType claimedResource)
        {
            // Each claimable resource maps to its own gift-claimed sound. PlayerResourceType
            // values not listed here fall through the switch silently, so a new resource needs its
            // own case to get a sound.
            switch (claimedResource)
            {
                case PlayerResourceType.Cash:
                    SoundManager.PlayFX(AudioManager.SoundFXType.CashGiftClaimed, false);
                    break;
                
                case PlayerResourceType.Spins:
                    SoundManager.PlayFX(AudioManager.SoundFXType.SpinsGiftClaimed, false);
                    break;
                
                case PlayerResourceType.SlotMachineCoin:
                    SoundManager.PlayFX(AudioManager.SoundFXType.DailyCoinGiftClaimed, false);
                    break;
                
                case PlayerResourceType.Shield:
                    SoundManager.PlayFX(AudioManager.SoundFXType.ShieldGiftClaimed, false);
                    break;
            }
        }
    }
}
