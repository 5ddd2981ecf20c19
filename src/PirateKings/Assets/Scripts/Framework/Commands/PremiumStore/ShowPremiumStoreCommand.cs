/*
 * Opens the premium store in the top wood bar and first logs a store-open analytics event. Execute
 * fills the analytics record with the button and promo data from the signal. It also adds the
 * special offer package id when an offer exists and the formatted remaining time when the offer is
 * time-limited. Either of those last two stays an empty string otherwise.
 */
using PirateKings.Assets.Scripts.Framework.Signals.PremiumStore;
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework.Helpers;
using PirateKings.Framework.ScriptableObjectTypes;
using strange.extensions.command.impl;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Commands.PremiumStore
{
	public class ShowPremiumStoreCommand : Command
	{
		[Inject]
		public ITopWoodBar TopWoodBar { get; set; }

		[Inject]
		public ISpecialOfferBundleDataManager SpecialOfferBundleManager { get; set; }

		private readonly ShowPremiumStoreSignalData _data;

		public ShowPremiumStoreCommand(ShowPremiumStoreSignalData data)
		{
			_data = data;
		}

		public override void Execute()
		{
			string bundlePackageId = string.Empty;
			if (SpecialOfferBundleManager.HasSpecialOffer)
			{
				bundlePackageId = SpecialOfferBundleManager.PackageId;
			}

			string formatedRemainingTime = string.Empty;
			if (SpecialOfferBundleManager.IsTimeLimited)
			{
				formatedRemainingTime = TimersTimeDefaultFormatHelper.GetFormatedTime(SpecialOfferBundleManager.CalculateRemainingTimeSeconds());				
			}

			PremiumStoreAnalytics analyticsData = new PremiumStoreAnalytics(_data.ButtonUsedToOpenStore, _data.PromoPopupExtraData, bundlePackageId, formatedRemainingTime);
			AnalyticsManager.LogStoreOpen(analyticsData);
			
			// The signal data is forwarded to the bar along with the premium store content type.
			TopWoodBar.Show(TopWoodBarContentType.PremiumStore, null, _data);
		}
	}
}
