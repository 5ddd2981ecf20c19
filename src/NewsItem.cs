/*
 * One news feed entry. Its type chooses which payload ToString prints: attack, steal, promo,
 * inviter or plain text. SecondsAgo both orders entries and dates them back from the moment the
 * object was created.
 */
using System;

public class NewsItem : IComparable<INewsItem>, INewsItem
{
    /// <summary>
    /// Local clock time when this object was built; LocalEventTime subtracts SecondsAgo from it.
    /// </summary>
    private readonly DateTime _createTime;

    public NewsItem()
    {
        this._createTime = DateTime.Now;
    }

    public AttackNewsData   AttackData  { get; set; }

    public SimplePlayer     ByWhom      { get; set; }

    public StealNewsData    StealData   { get; set; }

    public NewsType         Type        { get; set; }

    public PromoNewsData    PromoData   { get; set; }

    public string           StringData  { get; set; }

    public int              SecondsAgo { get; set; }

    /// <summary>
    /// Example: an object built at 12:00:00 with SecondsAgo 90 gives 11:58:30.
    /// </summary>
    public DateTime         LocalEventTime
    { get { return this._createTime.AddSeconds(-this.SecondsAgo); } }
    
    public override string  ToString()
    {
        // Any exception while formatting, such as a missing payload for the type, is caught, so
        // ToString never throws.
        try
        {
            string details;
            switch (Type)
            {
                case NewsType.Attack:
                    details = "by " + this.ByWhom.Name + " " + this.AttackData;
                    break;
                case NewsType.Steal:
                    details = this.StealData.StolenAmount + " by " + this.ByWhom.Name;
                    break;
                case NewsType.PromoUse:
                    details = this.PromoData.Type + ": " + this.PromoData.Amount;
                    break;
                case NewsType.InviteFBFriend:
                    details = "Name: " + this.ByWhom.Name + ", FBID: " + this.ByWhom.FBID;
                    break;
                default:
                    details = this.StringData;
                    break;
            }

            return string.Format("NewsItem({0}: {1})", this.Type, details);
        }
        catch
        {
            return "NewsItem(<Failed to convert to string>)";
        }
    }

    /// <summary>
    /// Ascending by SecondsAgo, so sorting puts the most recent entry first; other must not be
    /// null.
    /// </summary>
    public int CompareTo(INewsItem other)
    {
        return this.SecondsAgo.CompareTo(other.SecondsAgo);
    }
}
