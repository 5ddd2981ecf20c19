/*
 * Holds one friend and whether it is marked in the invite list; IncludedInFilter lowercases the
 * name but not the filter, so only a lowercase filter matches.
 */
using MideRel.Facebook.DataTypes.Json;

/// <summary>
/// Object to be populated in the List
/// </summary>
public class InviteDataObject : IFilterable
{
    public FacebookFriend facebookUser;
    public bool isMarked;

    public InviteDataObject()
    {}

    public InviteDataObject(FacebookFriend facebookUser, bool isMarked)
    {
        this.facebookUser = facebookUser;
        this.isMarked = isMarked;
    }

    public bool IncludedInFilter(string filter)
    {
        return this.facebookUser.Name.ToLower().Contains(filter);
    }
}
