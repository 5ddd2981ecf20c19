/*
 * Gives popups PopupShow and CloseClicked events; subclasses raise them through the protected
 * Report methods, because C# lets only the declaring class invoke an event.
 */
using MideRel.Extensions;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Views
{
	public class BasePopupView : View
	{
		public event System.Action PopupShow;
		public event System.Action CloseClicked; 
		
		protected void ReportPopupShown()
		{
			PopupShow.SafeInvoke();
		}
		
		protected void ReportCloseClicked()
		{
			CloseClicked.SafeInvoke();
		}
	}
}
