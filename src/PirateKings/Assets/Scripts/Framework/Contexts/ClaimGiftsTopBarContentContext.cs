/*
 * Context for the claim-gifts top bar content, created with automatic mapping on. After the base
 * bindings it registers the gifting feature with gifting enabled.
 */
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Contexts
{
	using PirateKings.Framework;
	using strange.extensions.context.api;
	using PirateKings.Framework.BinderHelpers;
	public class ClaimGiftsTopBarContentContext : BaseMvcsContext
	{
		public ClaimGiftsTopBarContentContext(MonoBehaviour view)
			: base(view, true)
		{ }

		protected override void MapBindings()
		{
			base.MapBindings();
			GiftingBinderHelper.BindGiftingFeature(this, true);
		}
	}
}
