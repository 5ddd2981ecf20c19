/*
 * Strange view that forwards the side menu's open-start and closed events through its own events
 * to the mediator. The menu comes from a component on the same object, or else from the service
 * locator. It is resolved in Start, so forwarding begins there and ends in OnDestroy.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.GUI.MainMenu;
using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Views
{
    /// <summary>
    /// Strange view of the side menu: relays the registered main menu's open-start and closed events
    /// to its mediator.
    /// </summary>
    public class MainMenuView : View
    {
        private IMainMenuInteractionInterface _mainMenu;

        public event Action<MainMenuStateType> SideMenuOpenStart;

        public event Action<MainMenuStateType> SideMenuClosed;

        protected override void Start()
        {
            base.Start();
            // If neither source provides a menu, no events are forwarded and OnDestroy skips
            // unsubscribing.
            _mainMenu = GetComponent<IMainMenuInteractionInterface>() ?? JellyServiceLocator.MainMenuInterface;
            if (_mainMenu != null)
            {
                _mainMenu.SideMenuOpenStart += OnSideMenuOpenStart;
                _mainMenu.SideMenuClosed += OnSideMenuClosed;
            }
        }

        protected override void OnDestroy()
        {
            if (_mainMenu != null)
            {
                _mainMenu.SideMenuOpenStart -= OnSideMenuOpenStart;
                _mainMenu.SideMenuClosed -= OnSideMenuClosed;
            }

            base.OnDestroy();
        }

        private void OnSideMenuOpenStart(MainMenuStateType state)
        {
            SideMenuOpenStart.SafeInvoke(state);
        }

        private void OnSideMenuClosed(MainMenuStateType state)
        {
            SideMenuClosed.SafeInvoke(state);
        }
    }
}
