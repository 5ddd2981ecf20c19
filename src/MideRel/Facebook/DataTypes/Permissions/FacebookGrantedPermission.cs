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
            Action = action;
        }

        public FacebookPermissionName Name { get; private set; }
        public FacebookPermissionAction Action { get; private set; }
    }
}
