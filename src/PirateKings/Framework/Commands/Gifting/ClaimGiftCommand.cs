/*
 * Claims a gift with the server and applies the result locally. Execute sends the gift id through
 * the CKM client and retains the command until the callback arrives. A valid response whose gift
 * id the gifting manager recognises marks that gift claimed, reports success on the gifting event
 * bus, refreshes the UI for each valuable, logs analytics and releases the command. An invalid
 * response or an unknown id reports failure with null data and fails the command.
 */
namespace PirateKings.Framework.Commands.Gifting
{
    using global::MideRel;
    using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
    using PirateKings.Game.Events;
    using PirateKings.Managers;
    using PirateKings.Managers.Gifting;
    using strange.extensions.command.impl;
    using global::Web_Service.ServerObjects.Requests;
    using global::Web_Service.ServerObjects.Responses;
    using Debug = UnityEngine.Debug;
    using global::Web_Service.ServerObjects.DataObjects;
    /// <summary>
    ///  Command for claiming collectable gift
    /// </summary>
    public class ClaimGiftCommand : Command
    {
        #region Constants and Fields

        /// <summary>
        ///  The gift id
        /// </summary>
        private readonly string _giftId;
        #endregion

        #region Properties

        /// <summary>
        /// Used both to send the claim request and, later, to read the latest player image for the
        /// cash and spin values.
        /// </summary>
        [Inject]
        public CKMClient CkmClient { get; set; }

        /// <summary>
        /// Gets or sets the gift event bus.
        /// </summary>
        [Inject]
        public IGiftingEventBus GiftingEvents { get; set; }

        /// <summary>
        /// Gets or sets the gift manager.
        /// </summary>
        [Inject]
        public IGiftingManager GiftingManager { get; set; }

        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimGiftCommand"/> class.
        /// </summary>
        /// <param name="giftId">
        /// The  gift id.
        /// </param>
        public ClaimGiftCommand(string giftId)
        {
            this._giftId = giftId;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Executes the command.
        /// </summary>
        public override void Execute()
        {
            this.CkmClient.ClaimGift(this._giftId, this.HandleClaimGiftResponse);
            // Keeps the command alive after Execute returns while the server call is pending;
            // every path through HandleClaimGiftResponse ends in either Release or Fail.
            this.Retain();
        }

        private void ClaimSuccess(GiftData giftData)
        {
            // Listeners are notified before the UI and analytics updates below.
            GiftingEvents.ReportGiftClaimed(giftData, true);

            UpdatePlayerData(giftData);

            AnalyticsManager.LogGiftClaimed(giftData.GiftId, giftData.Valuables, giftData.From.PlayerId);

            this.Release();
        }

        private void ClaimFailed()
        {
            // Failure is reported with null gift data, so listeners must check the success flag
            // before reading the gift.
            GiftingEvents.ReportGiftClaimed(null, false);

            this.Fail();
        }

        private void HandleClaimGiftResponse(ClaimGiftResponse response)
        {
            if (response.IsValid)
            {
                GiftData giftData;
                // The lookup uses the gift id returned in the response, not the id this command
                // sent, so an id the manager does not know about is treated as a failed claim.
                if (GiftingManager.TryGetGiftData(response.GiftId, out giftData))
                {
                    // Marked claimed before ClaimSuccess raises the claimed event.
                    giftData.IsClaimed = true;
                    this.ClaimSuccess(giftData);
                }
                else
                {
                    ClaimFailed();
                }
            }
            else
            {
                this.ClaimFailed();
            }
        }

        private void UpdatePlayerData(GiftData gift)
        {
            // Cash and spins are refreshed to the client's latest player image values, not
            // increased by the gift amount, while slot coins add the gift's own Amount. For
            // example, a gift of Cash 500 plus SlotCoin 3 sets the cash display to the image's
            // total and adds 3 coins. Valuable types without a case change nothing here.
            foreach (ValuablesAmountData valuablesAmountData in gift.Valuables)
            {
                switch (valuablesAmountData.Valuable)
                {
                    case GiftValuableType.Cash:

                        JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash);

                        break;

                    case GiftValuableType.Spins:

                        JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(CkmClient.LatestPlayerImage.Spins);

                        break;
                    case GiftValuableType.SlotCoin:

                        JellySingletonHolder<SlotMachine, SlotMachine>.Instance.AddCoins(valuablesAmountData.Amount);

                        break;
                    case GiftValuableType.Shield:

                        // A shield gift reuses the wooden-chest receive effect on the wheel's
                        // shield.
                        JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.Shield.OnRecivedFromWoodenChest();

                        break;
                }                

            }
        }
        #endregion
    }
}
