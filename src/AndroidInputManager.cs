/*
 * Turns each release of the Escape key into one back action, tried in a fixed order: popup closers
 * from newest to oldest, then menu closers in subscription order, then a return to the wheel from
 * the slot machine or island view, and finally the exit-application popup. Each stage ends the
 * chain as soon as a handler returns true. The per-frame Update hook is attached in the
 * constructor and detached in Dispose. Enable and Disable only gate it.
 */
using System;
using MideRel;
using MideRel.Logs;
using MideRel.Utils.JBMonoHelper;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using UnityEngine;
using PirateKings.Game.Gameplay;

public class AndroidInputManager : IDisposable
{
    public event Func<bool> OnClosePopup;
    public event Func<bool> OnCloseMenu;

    [Inject]
    public ICoroutineService CoroutineService { get; set; }    
    /// <summary>
    /// Read every frame by Update. Disable leaves the frame subscription in place, so Escape
    /// presses are dropped rather than queued.
    /// </summary>
    private bool _isEnabled;

    /// <summary>
    /// When false, the last stage shows nothing, so an Escape that nothing else handled is ignored.
    /// The constructor sets it to true.
    /// </summary>
    public bool IsExitPopupEnbaled { get; set; }

    public AndroidInputManager()
    {
        // Removing before adding keeps at most one subscription of this instance's Update.
        HelperGameObject.OnUpdateFrame-=Update;
        HelperGameObject.OnUpdateFrame+=Update;

        IsExitPopupEnbaled = true;

        Enable();
    }

    protected void Update()
    {
        if(!_isEnabled)
        {
            return;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscape();
        }
    }

    public void Disable()
    {
        _isEnabled = false;
    }

    public void Enable()
    {
        _isEnabled = true;
    }

    public void OnEscape()
    {
        // close the first popup - from the most recently added.            
        if(OnClosePopup!=null)
        {
            // Walking the invocation list backwards asks the handler subscribed last first. A true
            // result ends OnEscape, and the later stages never run.
            var invokationList = OnClosePopup.GetInvocationList();
            for(int i=invokationList.Length-1;i>=0;i--)
            {
                var del = invokationList[i];
                // Handlers with a null Target, such as static methods, are not called at all.
                if(del!=null && del.Target!=null)
                {
                    // DynamicInvoke returns object, so the handler's bool comes back boxed and is
                    // unboxed here.
                    var result = (bool)del.DynamicInvoke();
                    if(result)
                    {
                        return; //one of the popups was closed
                    }
                }
            }
        }

        // If a popup was not handled, move to closeMenu 
        if(OnCloseMenu!=null)
        {
            // Unlike the popup stage, menu handlers run first-subscribed first and without the
            // null-Target check.
            var invokationList = OnCloseMenu.GetInvocationList();
            foreach(var del in invokationList)
            {
                var result = (bool)del.DynamicInvoke();
                if(result)
                {
                    return; //one of the invokations closed a menu
                }
            }
        }
        
        //If a the activity is still not consumed, go to next scene (wheel / settings menu / island views)
        if (HandleTransitioning())
        {         
            return;
        }

        //At this point - all tests failed, nothing is out and we are not moving from/to any place, display exit popup
        ShowExitDialogSignal();
    }

    private void ShowExitDialogSignal()
    {
        // All three conditions must hold. Outside the gameplay scenes, or without a gameplay
        // context, an unhandled Escape does nothing.
        if (IsGameplaySceneLoaded() && JellyServiceLocator.GameplayContext != null && IsExitPopupEnbaled)
        {
            var popupManager = JellyServiceLocator.GameplayContext.GetInstance<IPopupManager>();
            popupManager.ShowPopup(PopupNamesType.ExitApplication);
        }
    }

    private bool IsGameplaySceneLoaded()
    {
        // Compares the loaded scene's build index against the two gameplay scene indexes.
        return Application.loadedLevel == PirateKingsSceneIndexes.MAIN_MOBILE_AND_WEB_SCENE_INDEX || Application.loadedLevel == PirateKingsSceneIndexes.MAIN_DESKTOP_SCENE_INDEX;
    }

    private bool HandleTransitioning()
    {
        // Returning false here or below does not consume the Escape, so OnEscape goes on to the
        // exit popup.
        if (TransitionManager.Instance == null || SlotMachine.Instance == null)
        {
            return false;
        }

        // During a transition or a spin no new transition is started, and the press falls through
        // to the exit popup.
        if (TransitionManager.Instance.IsTransitioning || SlotMachine.Instance.IsSpinning)
        {
            return false;
        }
        
        switch (TransitionManager.Instance.CurrentState)
        {
            // Wheel, Steal, Attack, ViewIsland and any other state return false, which leads to
            // the exit popup.
            case TransitionManager.TransitionState.Wheel:
                return false;
            // Only SlotMachine and MyIslandView consume the press, by starting a transition back
            // to the wheel on the injected CoroutineService.
            case TransitionManager.TransitionState.SlotMachine:
                {                    
                    CoroutineService.StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
                    return true;
                }
            case TransitionManager.TransitionState.MyIslandView:
                {
                    CoroutineService.StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
                    return true;
                }
            case TransitionManager.TransitionState.Steal:
                return false;
            case TransitionManager.TransitionState.Attack:
                return false;
            case TransitionManager.TransitionState.ViewIsland:
                return false;
            default:
                return false;
        }
    }

    /// <summary>
    /// Clears the handlers and removes the Update subscription on HelperGameObject.
    /// </summary>
    public void Dispose()
    {
        HelperGameObject.OnUpdateFrame-=Update;
        // With both events null, OnEscape skips the two handler stages.
        OnClosePopup=null;
        OnCloseMenu=null;
    }
}
