namespace MideRel.Facebook.DataTypes.Permissions
{
    /// <summary>
    /// A critical permission must be granted for a login to count; an optional one may be declined.
    /// </summary>
    public enum FacebookPermissionPriority
    {
        Critical,
        Optional
    }
}
