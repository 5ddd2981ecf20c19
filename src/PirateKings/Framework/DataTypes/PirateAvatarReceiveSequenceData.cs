using Assets.Scripts.Web_Service.ServerObjects.Responses;

namespace PirateKings.Framework.DataTypes
{
    /// <summary>
    /// What the new-avatar reveal shows: the avatar received, the one it duplicates (empty when
    /// new), the chest it came from and the credits it gave.
    /// </summary>
    public class PirateAvatarReceiveSequenceData
    {
        public string PirateAvatar { get; set; }

        public string DuplicateAvatarId { get; set; }

        public bool IsNew { get; set; }

        public int ChestID { get; set; }

        public ChestType ChestType { get; set; }

        public PirateAvatarChestOrigin Origin { get; set; }

        public int CreditAdded { get; set; }

        public int PirateCreditsAmount { get; set; }

        /// <summary>
        /// A chest bought in the avatar menu.
        /// </summary>
        public static PirateAvatarReceiveSequenceData FromAvatarBoughtResponse(BuyPirateAvatarResponse response)
        {
            return FromResponse(response, ChestType.Avatar);
        }

        /// <summary>
        /// The avatar chest a rewarded video gave (the prize's chest answer); null when there is none.
        /// </summary>
        public static PirateAvatarReceiveSequenceData FromVideoBonusClaimResponse(VideoBonusClaimResponse response)
        {
            if (response == null || response.Prize == null || response.Prize.BuyChestResponse == null)
            {
                return null;
            }
            return FromResponse(response.Prize.BuyChestResponse, ChestType.Wooden);
        }

        private static PirateAvatarReceiveSequenceData FromResponse(BuyPirateAvatarResponse response, ChestType chestType)
        {
            return new PirateAvatarReceiveSequenceData
            {
                PirateAvatar = response.PirateAvatar,
                DuplicateAvatarId = response.DuplicateAvatarId,
                IsNew = response.IsNew,
                ChestID = response.ChestID,
                ChestType = chestType,
                Origin = response.Origin,
                CreditAdded = response.CreditAdded,
                PirateCreditsAmount = response.PirateCreditsAmount
            };
        }
    }
}
