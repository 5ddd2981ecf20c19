namespace PirateKings.Framework.Services
{
	/// <summary>
	/// Android sharing. On a device this is a send intent; here the subject and message (the text
	/// followed by the link) are logged and kept as the last share.
	/// </summary>
	public class AndroidShareGameService : IShareGameService
	{
		public string LastSubject { get; private set; }

		public string LastMessage { get; private set; }

		public int ShareCount { get; private set; }

		public void ShareMessage(string subject, string text)
		{
			LastSubject = subject;
			LastMessage = text;
			ShareCount++;
			Debugger.Log(string.Format("[AndroidShareGameService] Share intent: subject \"{0}\", text \"{1}\"", subject, text));
		}
	}
}
