/*
 * Creates and starts a PowerupContext when Unity wakes this view.
 */
using strange.extensions.context.impl;

public class PowerupContextView : ContextView
{
	private void Awake()
	{
		context = new PirateKings.Framework.PowerupContext(this);
		context.Start();
	}
}
