/*
 * Holds a title and text pair for each of the attack damage, destroy, shield, steal and promo
 * popup cases.
 */
namespace PirateKings.Framework.DataTypes
{
    public class ShareGameLocalizedData
    {
        public string AttackDamageTitle;
        public string AttackDamageShareText;
        public string AttackDestroyTitle;
        public string AttackDestroyText;
        public string AttackShieldTitle;
        public string AttackShieldText;
        public string StealTitle;
        public string StealText;
        public string PromoPopupTitle;
        public string PromoPopupText;
    }
}
