using System;
using System.Collections;
using PirateKings.GUI.MainMenu;

/// <summary>
/// The side menu as the rest of the game sees it (MainMenuController): its slide events and state,
/// opening and closing it or its second pages, and the player values it shows.
/// </summary>
public interface IMainMenuInteractionInterface
{
    event Action<float> SideMenuSlideValueChanged;
    event Action<MainMenuStateType> SideMenuCloseStart;
    event Action<MainMenuStateType> SideMenuOpenStart;
    event Action<MainMenuStateType> SideMenuOpened;
    event Action<MainMenuStateType> SideMenuClosed;
    event Action HideSideMenuTabStart;
    event Action HideSideMenuTabEnd;
    event Action ShowSideMenuTabStart;
    event Action ShowSideMenuTabEnd;

    string SelectedAvatarId { get; }
    bool IsDraggableUiOpen { get; }
    bool IsMenuOpened { get; }
    bool IsSideMenuOpen { get; }
    bool IsLeftMenuOpen { get; }
    float CurrentDraggableSlideProgress { get; }
    float DragSlideTime { get; }
    bool IsTabVisible { get; }
    bool IsActiveSelf { get; }

    void ShowSideMenuTab();
    void HideSideMenuTab(bool animate);
    void AddLockedIslandsNotification();
    void EnableOpenButtonColliders(bool isEnabled, float delay = 0);
    void DraggableSlide(bool isOpen);
    IEnumerator WaitDraggableSlideClose();
    void UpdateSpinsAmount(int spinsAmount);
    void SetActive(bool isActive);
    void SwitchToEditProfile();
    void SwitchToSettings();
    void SetPlayerName(string playerName);
    void UpdateStarsAmount(int starsAmount);
    void UpdatePlayerCash(int cashAmount);
    void SetPlayerProfile(SimplePlayer player, bool displayCrown, bool ribbonEnabled = true, bool showName = true);
    void EnableProfileShield(int shieldsIndex, bool isEnabled);
    void Close();
}
