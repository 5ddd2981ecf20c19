/*
 * Turns popup, background, loader and text-message requests into signal dispatches for the views
 * to act on. It also tracks whether a popup is open and which one opened last. ShowPopup rebinds
 * the popup's data type in the injection binder, so the popup view can receive its data by
 * injection.
 */
using System;

using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.Popups;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using static PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds;

namespace PirateKings.Framework.Services
{
	public class PopupManager : IPopupManager
	{
		[Inject]
		public ShowPopupSignal ShowPopupSignal
		{
			get;
			set;
		}

		[Inject]
		public PopupClosedSignal PopupClosedSignal
		{
			get;
			set;
		}

		[Inject]
		public ShowLoaderSignal ShowLoaderSignal
		{
			get;
			set;
		}

		[Inject]
		public ShowBackgroundSignal ShowBackgroundSignal
		{
			get;
			set;
		}

		[Inject]
		public HideBackgroundSignal HideBackgroundSignal
		{
			get;
			set;
		}

		[Inject]
		public BackgroundClickedSignal BackgroundClickedSignal
		{
			get;
			set;
		}

		[Inject]
		public ClosePopupRequestSignal ClosePopupRequest
		{
			get;
			set;
		}

		[Inject]
		public ShowTextMessageSignal ShowTextMessageSignal
		{
			get;
			set;
		}

		private ICrossContextInjectionBinder InjectionBinder
		{
			get;
			set;
		}

		private IMediationBinder MediationBinder
		{
			get;
			set;
		}

		public bool IsPopupOpened
		{
			get;
			private set;
		}

		public PopupNamesType LastOpenedPopup
		{
			get;
			private set;
		}

		[Construct]
		public PopupManager(ICrossContextInjectionBinder injectionBinder,
			IMediationBinder mediationBinder)
		{
			InjectionBinder = injectionBinder;
			MediationBinder = mediationBinder;
		}

		public void ShowPopup<T>(PopupNamesType popupName, T popupData) where T : PopupData
		{
			// Checked before any state changes, so a null argument leaves IsPopupOpened and
			// LastOpenedPopup as they were.
			if (popupData == null)
			{
				throw new ArgumentNullException("PopupData can't be null");
			}

			IsPopupOpened = true;
			LastOpenedPopup = popupName;

			popupData.SetPopupName(popupName);
			var showPopupRequest = new ShowPopupRequest(popupName, popupData);

			//we are going to bind it once and then we will use it via dependency injection
			//authomatically(in popup view)
			InjectionBinder.Unbind<T>();
			// The binding is keyed by type T. Unbinding first lets the same data type be shown
			// again, and the newest ShowPopup replaces the data any earlier popup of that type
			// would receive.
			InjectionBinder.Bind<T>().ToValue(popupData);
			
			// Dispatched after the binding so the popup view's injection finds the new data.
			ShowPopupSignal.Dispatch(showPopupRequest);
		}

		public void ShowPopup(PopupNamesType popupName)
		{
			// Popups without data still go through the binding path, using EmptyPopupData.
			var emptyPopupData = new EmptyPopupData();
			ShowPopup(popupName, emptyPopupData);
		}

		public void RequestPopupClose(PopupNamesType popupName)
		{
			ClosePopupRequest.Dispatch(popupName);
			// Any close request clears the flag, whatever popup it names. LastOpenedPopup keeps
			// its value.
			IsPopupOpened = false;
		}

		public void ShowBackground(BackgroundType backgroundName, bool waitForPreviousBackgroundClose = true, bool isFxBackground = false)
		{
			ShowBackgroundSignal.Dispatch(backgroundName, waitForPreviousBackgroundClose, isFxBackground);
		}

		public void HideBackground()
		{
			HideBackgroundSignal.Dispatch();
		}
		
		public void ShowLoader()
		{
			// The loader is shown and hidden through the same signal, with true and false.
			ShowLoaderSignal.Dispatch(true);
		}

		public void HideLoader()
		{
			ShowLoaderSignal.Dispatch(false);
		}

		public void ShowTextMessage(string message, bool disableInput, float showTime = 2f)
		{
			// Null or empty messages are dropped without any dispatch.
			if (string.IsNullOrEmpty(message))
			{
				return;
			}

			ShowTextMessageSignal.Dispatch(message, disableInput, showTime);
		}
	}
}
