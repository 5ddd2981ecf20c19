namespace Assets.Scripts.Web_Service.ServerObjects
{
    /// <summary>
    /// How a promotional popup behaves. The server may send other numeric values.
    /// </summary>
    public enum PromotionalBehaviorType
    {
        None = 0,
    }
}
