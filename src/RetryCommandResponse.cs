/*
 * Holds a raw JSON response with its cache index and type name.
 */
using Newtonsoft.Json.Linq;

public class RetryCommandResponse : BaseServerResponse
{
	public JObject Response;
	public int CacheIndex;
	public string ResponseType;
}
