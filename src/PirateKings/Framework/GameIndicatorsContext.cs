/*
 * Context for game indicators whose binding step only registers the gifting feature with gifting
 * enabled.
 */
using UnityEngine;

namespace PirateKings.Framework
{
	using BinderHelpers;

	public class GameIndicatorsContext : BaseMvcsContext
	{
		public GameIndicatorsContext(MonoBehaviour view)
			: base(view, true)
		{ }

		protected override void mapBindings()
		{
			GiftingBinderHelper.BindGiftingFeature(this, true);
		}
	}
}
