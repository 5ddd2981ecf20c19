/// <summary>
/// Build outcome adding only the cash spent to the base fields.
/// </summary>
public class BuildResponse : BaseServerResponse
{
    public int CashSpent;
}
