/*
 * Shares the game with a localized message when the share signal fires. Execute logs the event and
 * maps it to an analytics trigger. It then picks a title and text from the language manager's
 * share data by the same event and appends the share link from the login response. Menu and
 * promo-popup clicks share the promo title and text, and any unlisted event falls back to them and
 * to the menu-button trigger.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.ShareGame;
using PirateKings.Managers.Language;
using strange.extensions.command.impl;
using Debug = UnityEngine.Debug;

namespace PirateKings.Framework.Commands.ShareGame
{
	public class ShareGameCommand : Command
	{
		[Inject]
		public ShareGameSignal SourceSignal { get; set; }

		[Inject]
		public IShareGameService ShareService { get; set; }

		[Inject]
		public ILanguageManager LanguageManager { get; set; }

		public ShareGameCommand()
		{
		}

		public override void Execute()
		{
			LogShareGameCommand();

			var analyticsTrigger = GetAnalyticsTrigger(SourceSignal.ShareGameEvent);
			AnalyticsManager.LogShareGame(analyticsTrigger);

			var data = LanguageManager.ShareGameLocalizedData;
			var title = GetShareGameTitle(data);
			var shareLink = LoginResponseContainer.LoginResponse.Variables.share_game_link;
			// Text and link are joined by one space; for text "Join me" and link "L" the message
			// is "Join me L".
			var message = string.Format("{0} {1}", GetShareGameText(data), shareLink);

			ShareService.ShareMessage(title, message);
		}

		private void LogShareGameCommand()
		{
			var str = string.Format("ShareGame: [{0}]", SourceSignal.ShareGameEvent);
			Debugger.Log(str);
		}

		private ShareGameTrigger GetAnalyticsTrigger(ShareGameEvent shareGameEvent)
		{
			// The three attack events collapse into one Attack trigger, while the titles and texts
			// below still tell them apart.
			switch (shareGameEvent)
			{
				case ShareGameEvent.AttackDamage:
				case ShareGameEvent.AttackDestroy:
				case ShareGameEvent.AttackShield:
					return ShareGameTrigger.Attack;
				case ShareGameEvent.Steal:
					return ShareGameTrigger.Steal;
				case ShareGameEvent.MainMenuClick:
					return ShareGameTrigger.MenuButton;
				case ShareGameEvent.PromoPopupClick:
					return ShareGameTrigger.PromoPopup;
				default:
					return ShareGameTrigger.MenuButton;
			}
		}

		private string GetShareGameTitle(ShareGameLocalizedData data)
		{
			switch (SourceSignal.ShareGameEvent)
			{
				case ShareGameEvent.PromoPopupClick:
				case ShareGameEvent.MainMenuClick:
					return data.PromoPopupTitle;
				case ShareGameEvent.Steal:
					return data.StealTitle;
				case ShareGameEvent.AttackShield:
					return data.AttackShieldTitle;
				case ShareGameEvent.AttackDamage:
					return data.AttackDamageTitle;
				case ShareGameEvent.AttackDestroy:
					return data.AttackDestroyTitle;
				default:
					return data.PromoPopupTitle;
			}
		}

		private string GetShareGameText(ShareGameLocalizedData data)
		{
			switch (SourceSignal.ShareGameEvent)
			{
				case ShareGameEvent.PromoPopupClick:
				case ShareGameEvent.MainMenuClick:
					return data.PromoPopupText;
				case ShareGameEvent.Steal:
					return data.StealText;
				case ShareGameEvent.AttackShield:
					return data.AttackShieldText;
				case ShareGameEvent.AttackDamage:
					return data.AttackDamageShareText;
				case ShareGameEvent.AttackDestroy:
					return data.AttackDestroyText;
				default:
					return data.PromoPopupText;
			}
		}
	}
}
