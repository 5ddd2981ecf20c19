using System;
using System.Collections;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    /// <summary>
    /// The top wood bar: opens with one panel (leaderboard, gifts, store, friends), closes, and
    /// reports its ribbon and toggle buttons.
    /// </summary>
    public interface ITopWoodBar
    {
        event Action RibbonButtonClicked;

        event Action<int> WoodbarButtonClicked;

        event Action<TopWoodBarViewState> ViewStateChanged;

        TopWoodBarViewState ViewState { get; }

        bool IsOpen { get; }

        ShopTimer ShopTimer { get; }

        void Show(TopWoodBarContentType contentType, string showTrigger = "", object data = null);

        IEnumerator Close(string closeTrigger = "");

        void SetRibbonState(TopWoodBarRibbonState state);

        void SetAllToggleButtonsOff();
    }
}
