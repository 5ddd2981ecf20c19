/*
 * Relays the main menu view's side-menu events to app-wide signals: each view event carries a
 * MainMenuStateType, which the matching injected signal dispatches again unchanged.
 */
using PirateKings.Framework.Signals;
using PirateKings.Framework.Views;
using PirateKings.GUI.MainMenu;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Mediators
{
  public class MainMenuMediator : Mediator
  {
    #region Variables

    [Inject]
    public MainMenuView View { get; set; }
    [Inject]
    public SideMenuOpenStartSignal SideMenuOpenStartSignal { get; set; }
    [Inject]
    public SideMenuClosedSignal SideMenuClosedSignal { get; set; }

    #endregion


    #region Strange Calls

    public override void OnRegister()
    {
      base.OnRegister();

      // Removing before adding means a repeated OnRegister leaves one handler per event rather
      // than dispatching each signal twice.
      View.SideMenuClosed -= OnSideMenuClosed;
      View.SideMenuClosed += OnSideMenuClosed;

      View.SideMenuOpenStart -= OnSideMenuOpenStart;
      View.SideMenuOpenStart += OnSideMenuOpenStart;
    }

    #endregion // Strange Calls


    #region EVENTS RECEIVERS

    private void OnSideMenuClosed(MainMenuStateType mainMenuStateType)
    {
      SideMenuClosedSignal.Dispatch(mainMenuStateType);
    }

    private void OnSideMenuOpenStart(MainMenuStateType stateType)
    {
      SideMenuOpenStartSignal.Dispatch(stateType);
    }

    #endregion // EVENTS RECEIVERS
  }
}
