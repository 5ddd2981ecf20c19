namespace MideRel.Facebook.DataTypes.Permissions
{
    /// <summary>
    /// Whether a permission is asked for through the read or the publish login.
    /// </summary>
    public enum FacebookPermissionAction
    {
        Read,
        Publish
    }
}
