namespace PirateKings.Game.MyPirateAvatar.Response
{
    /// <summary>
    /// A pirate avatar in the server's list: its id (e.g. "8_common_pirate_avatar"), category,
    /// whether the player owns it, and its bundle version (1 for the generic avatars).
    /// </summary>
    public class UserPirateAvatar
    {
        public string Id;
        public string Category;
        public bool BelongsToUser;
        public int Version = 1;

        public override string ToString()
        {
            return string.Format("UserPirateAvatar({0}, {1}, owned: {2}, v{3})", Id, Category, BelongsToUser, Version);
        }
    }
}
