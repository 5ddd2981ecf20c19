/// <summary>
/// WonAmount starts at 500000 and keeps it unless something assigns it.
/// </summary>
public class OpenChestResponse : BaseServerResponse
{
    public int WonAmount = 500000;
}
