/*
 * Creates and starts the claim-gifts top bar content context as soon as Unity wakes this view.
 */
using strange.extensions.context.impl;

namespace PirateKings.Assets.Scripts.Framework.Contexts.Views
{
	public class ClaimGiftsTopBarContentContextView : ContextView
	{
        #region Unity lifecycle
        private void Awake()
        {
			context = new ClaimGiftsTopBarContentContext(this);
			context.Start();
        }
        #endregion
    }
}
