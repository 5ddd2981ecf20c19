using Assets.Scripts.Web_Service.ServerObjects;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class BuyPirateAvatarResponse : BaseServerResponse
    {
        public bool IsNew;
        public string Level;
        public string PirateAvatar;
        public string DuplicateAvatarId;

        /// <summary>
        /// equals to 1 it was generiec pirate avatar item id, itherwise - custom pirates avatar
        /// </summary>
        public int Version;
        /// <summary>
        /// The chest id is numeric, while avatar ids are strings.
        /// </summary>
        public int ChestID;
        public bool HasAllPirates;

        /// <summary>
        /// These are three separate credit counters; nothing here derives one from another.
        /// </summary>
        public int TotalPirateCredits;
        public int PirateCreditsAmount;
        public int CreditAdded;

        public PirateAvatarChestOrigin Origin;
    }
}
