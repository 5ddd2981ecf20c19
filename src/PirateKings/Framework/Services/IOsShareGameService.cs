/*
 * Shares text through a native iOS share function linked into the app under "__Internal". It
 * passes the text and subject in a struct by reference. Any exception from the native call, such
 * as a missing entry point, is caught and logged, not thrown to the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace PirateKings.Framework.Services
{
	public class IOsShareGameService : IShareGameService
	{
		private struct ConfigStruct
		{
			public string title;
			public string message;
		}

		/// <summary>
		/// The field order sets the marshalled layout, so it must match the native struct.
		/// </summary>
		private struct SocialSharingStruct
		{
			public string text;
			public string url;
			public string image;
			public string subject;
		}

		[DllImport("__Internal", EntryPoint = "showAlertMessage")]
		private static extern void showAlertMessage(ref ConfigStruct conf);

		[DllImport("__Internal", EntryPoint = "showSocialSharing")]
		private static extern void showSocialSharing(ref SocialSharingStruct conf);

		public void ShareMessage(string subject, string text)
		{
			try
			{
				ShareMessageInternal(subject, text);
			}
			catch (Exception e)
			{
				Debugger.Log("[IOsShareGameService] Can't share message: " + e.Message, Debugger.LogLevelType.Log);
			}
		}

		private void ShareMessageInternal(string subject, string text)
		{
			var conf = new SocialSharingStruct
			{
				text = text,
				subject = subject,
				url = string.Empty,
				image = string.Empty
			};

			showSocialSharing(ref conf);
		}
	}
}
