/// <summary>
/// Response type adding no fields beyond the base response.
/// </summary>
public class RemovePlayerResponse : BaseServerResponse
{
}
