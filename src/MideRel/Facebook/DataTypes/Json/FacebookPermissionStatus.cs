namespace MideRel.Facebook.DataTypes.Json
{
    /// <summary>
    /// A permission's status as the graph's /me/permissions reports it.
    /// </summary>
    public enum FacebookPermissionStatus
    {
        granted,
        declined
    }
}
