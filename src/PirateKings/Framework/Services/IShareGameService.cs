namespace PirateKings.Framework.Services
{
	/// <summary>
	/// Hands a message to the platform's share sheet.
	/// </summary>
	public interface IShareGameService
	{
		void ShareMessage(string subject, string text);
	}
}
