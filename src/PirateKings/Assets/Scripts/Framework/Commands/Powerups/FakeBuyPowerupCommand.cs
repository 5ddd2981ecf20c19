/*
 * Debug variant of the powerup purchase: it skips the shop and asks the fake response data for a
 * result, which still flows into the base OnPurchaseEnd handling.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Framework.ScriptableObjectTypes;

namespace PirateKings.Assets.Scripts.Framework.Commands.Powerups
{
	public class FakeBuyPowerupCommand : BuyPowerupCommand
	{
		public FakeBuyPowerupCommand(BuyPowerupButtonClickSignalData data) : base(data) {}
		protected override void PurchasePowerup(PowerupBase powerup)
		{
			FakePowerupsManagerResponseData.Instance.MakeDebugPurchase(powerup.Type, OnPurchaseEnd);
		}
	}
}
