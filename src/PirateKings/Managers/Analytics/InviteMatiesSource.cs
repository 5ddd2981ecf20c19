/*
 * Analytics values naming where an invite-maties flow started.
 */
namespace PirateKings.Managers.Analytics
{
    public enum InviteMatiesSource
    {
        Menu,
        Icon,
        Attack,
        Leaderboard,
        FourthShield,
        Gifting,
        MyMaties,
        PromoPopup
    }
}
