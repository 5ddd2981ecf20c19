namespace PirateKings.CloudAnalytics
{
	/// <summary>
	/// The outcome of an analytics request: status code, how it ended and error text.
	/// </summary>
	public class ServerResponse
	{
		public ServerResponse(int statusCode, ResponseStatusType status, string text, string errorMessage)
		{
			StatusCode = statusCode;
			Status = status;
			ErrorMessage = errorMessage;
		}

		public int StatusCode { get; private set; }
		public ResponseStatusType Status { get; private set; }
		public string ErrorMessage { get; private set; }

		public override string ToString()
		{
			return string.Format("ServerResponse({0} {1}: {2})", StatusCode, Status, ErrorMessage);
		}
	}
}
