namespace Web_Service.ServerObjects.DataObjects
{
    /// <summary>
    /// Which gifts a listing counts. Its numbers line up with GiftData.GiftStatusType, so
    /// NotAlreadyOpen matches a New gift.
    /// </summary>
    public enum GiftGetRequestType
    {
        NotAlreadyOpen = 0,
    }
}
