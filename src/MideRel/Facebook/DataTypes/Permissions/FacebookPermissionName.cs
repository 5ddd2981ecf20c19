namespace MideRel.Facebook.DataTypes.Permissions
{
    /// <summary>
    /// Facebook permission names, spelled exactly as the SDK and the graph spell them.
    /// </summary>
    public enum FacebookPermissionName
    {
        public_profile,
        email,
        user_friends,
        publish_actions,
        publish_pages
    }
}
