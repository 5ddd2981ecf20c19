/*
 * When Unity wakes this view, it creates a PreloginContext for itself.
 */
using strange.extensions.context.impl;

namespace PirateKings.Framework.Views
{
	public class PreloginContextView : ContextView
	{
		private void Awake()
		{
			context = new PreloginContext(this);
		}
	}
}
