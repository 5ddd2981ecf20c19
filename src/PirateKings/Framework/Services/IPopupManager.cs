using PirateKings.Framework.DataTypes;
using static PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds;

namespace PirateKings.Framework.Services
{
	/// <summary>
	/// Shows and closes the strange popups, the dark background behind them, the loader and short
	/// text messages.
	/// </summary>
	public interface IPopupManager
	{
		void ShowPopup<T>(PopupNamesType popupName, T popupData) where T : PopupData;

		void ShowPopup(PopupNamesType popupName);

		void RequestPopupClose(PopupNamesType popupName);

		void ShowBackground(BackgroundType backgroundName, bool waitForPreviousBackgroundClose = true, bool isFxBackground = false);

		void HideBackground();

		void ShowLoader();

		void HideLoader();

		void ShowTextMessage(string message, bool disableInput = false, float showTime = 2f);
	}
}
