using PirateKings.Assets.Scripts.Framework.DataTypes.Treasure;

namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// The free chest popup's data: the server's video bonus answer and the kind of prize in it.
    /// </summary>
    public class VideoBonusClaimResponseData : PopupData
    {
        public VideoBonusClaimResponse VideoBonusClaimResponse { get; private set; }

        /// <summary>
        /// None when the answer has no prize.
        /// </summary>
        public ChestsTriggerController.ChestPrizeType ChestPrizeType
        {
            get
            {
                var prize = VideoBonusClaimResponse != null ? VideoBonusClaimResponse.Prize : null;
                return prize == null
                    ? ChestsTriggerController.ChestPrizeType.None
                    : (ChestsTriggerController.ChestPrizeType)prize.PrizeType;
            }
        }

        public VideoBonusClaimResponseData(VideoBonusClaimResponse videoBonusClaimResponse)
        {
            VideoBonusClaimResponse = videoBonusClaimResponse;
        }
    }
}
