/*
 * Refreshes the display after an incentive reward, chosen by the prize type on the injected
 * signal. Only the slot coin case uses the signal's amount; cash and spins are read from the
 * client's latest player image, and stars and shields call their own update with no value.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Treasure;
using strange.extensions.command.impl;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Managers.IncentiveManager;
namespace PirateKings.Framework.Commands.IncentiveReward
{
	public class UpdateIncetiveRewardCommand : Command
	{
		[Inject]
		public CKMClient CkmClient { set; get; }
		
		[Inject]
		public UpdateIncetiveRewardSignal UpdateIncetiveReward { set; get; }
		
		public override void Execute()
		{
			PostRewardAction();
		}
		
		private void PostRewardAction()
		{
			switch (UpdateIncetiveReward.PrizeType)
			{
				case ChestsTriggerController.ChestPrizeType.Shields:
					JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.Shield.OnRecivedFromWoodenChest();
					break;
				case ChestsTriggerController.ChestPrizeType.SlotCoins:
					// Slot coins also bring back the daily bonus navigation button before the
					// coins are added.
					JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowDailyBonusNavButton ();					
					JellySingletonHolder<SlotMachine, SlotMachine>.Instance.AddCoins(UpdateIncetiveReward.Amount);
					break;
				case ChestsTriggerController.ChestPrizeType.Cash:
					JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash);
					break;
				case ChestsTriggerController.ChestPrizeType.Spins:
					JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(CkmClient.LatestPlayerImage.Spins);
					break;
				case ChestsTriggerController.ChestPrizeType.Stars:
					JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateStars();
					break;
				default:
					// Unknown prize types change nothing and are only logged.
					UnityEngine.Debug.Log("Not valid chest prize");
					break;
			}
		}
	}
}
