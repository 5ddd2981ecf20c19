namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    /// <summary>
    /// How the player came by an avatar chest.
    /// </summary>
    public enum PirateAvatarChestOrigin
    {
        Buy,
        PirateCredit,
        Popup,
        Support,
        Tutorial,
        WoodenChest,
    }
}
