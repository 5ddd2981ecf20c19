/// <summary>
/// The kind of a news item, which says which payload of NewsItem is set.
/// </summary>
public enum NewsType
{
    Attack,
    Steal,
    PromoUse,
    InviteFBFriend,
}
