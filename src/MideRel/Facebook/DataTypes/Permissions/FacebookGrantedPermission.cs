namespace MideRel.Facebook.DataTypes.Permissions
{
    /// <summary>
    /// One permission the user has granted.
    /// </summary>
    public class FacebookGrantedPermission
    {
        public FacebookGrantedPermission(FacebookPermissionName name, FacebookPermissionAction action)
        {
            Name = name;
        }

        public FacebookPermissionName Name { get; private set; }
    }
}
