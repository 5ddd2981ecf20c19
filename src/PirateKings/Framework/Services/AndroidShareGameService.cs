namespace PirateKings.Framework.Services
{
	/// <summary>
	/// Android sharing. On a device this is a send intent; here the subject and message (the text
	/// followed by the link) are logged.
	/// </summary>
	public class AndroidShareGameService : IShareGameService
	{
		public void ShareMessage(string subject, string text)
		{
			Debugger.Log(string.Format("[AndroidShareGameService] Share intent: subject \"{0}\", text \"{1}\"", subject, text));
		}
	}
}
