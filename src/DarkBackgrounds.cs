/*
 * Singleton that fades four GUIFader backgrounds in and out by BackgroundType. Show increments a
 * per-type call counter and fades that background in; Close decrements it, never below zero, and
 * fades out only once it reaches zero, so nested shows need matching closes. _isOpening lets a
 * close cancel a show that is still waiting for activation, and _fadingIn makes a close wait until
 * a running fade-in has finished. Start builds the lookup tables, rescales sprites on web and
 * desktop, and forwards each fader's Touched event to BackgroundTouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel.Coroutines.Yields.ConcereteYields;
using MideRel.Extensions;
using PirateKings.Managers.Helpers;
using UnityEngine;

public class DarkBackgrounds : JellySingleton<DarkBackgrounds, DarkBackgrounds>
{
    public enum BackgroundType
    {
        MapBackground,
        PopupBackground,
        BlackBackground,
        Transparent
    }

    #region Public Variables

    /// <summary>
    /// Assigned as the sprite scale of the map, popup and transparent backgrounds on web or
    /// desktop; the black background keeps its own scale.
    /// </summary>
    public Vector3 WebScale = new Vector3(9, 5.15f, 1);

    #endregion

    #region Variables

    [SerializeField]
    private GUIFader _mapBackground;

    [SerializeField]
    private GUIFader _popupBackground;

    [SerializeField]
    private GUIFader _blackBackground;

	[SerializeField]
	private GUIFader _transparentBackground;

	/// <summary>
	/// Set when ShowCoro starts and cleared by InnerClose; it is shared by all types, so a close of
	/// any type cancels a pending show of any type.
	/// </summary>
	private bool _isOpening;

    /// <summary>
    /// Represents fade in processing. Need to prevent race conditions
    /// </summary>
    private bool _fadingIn;

    private IDictionary<BackgroundType, GUIFader> _backgrounds;

    /// <summary>
    /// represents list of backgrounds needed to be scaled for web player
    /// </summary>
    private IList<GUIFader> _scalableBackgrounds;

    /// <summary>
    /// Hold info how many times this background has been called
    /// </summary>
    private IDictionary<BackgroundType, int> _backgroundsCallCount = new Dictionary<BackgroundType, int>();
    #endregion

    #region Events

    public event Action BackgroundTouched;

    private void OnBackgroundTouched()
    {
        BackgroundTouched.SafeInvoke();
    }

    #endregion

    /// <summary>
    /// True if at least one background object is active itself; it reads _backgrounds, so it can
    /// only be used after Start.
    /// </summary>
    public bool IsVisible
    {
        get
        {
            foreach (var background in _backgrounds.Values)
            {
                if (background.gameObject.activeSelf)
                {
                    return true;
                }
            }

            return false;
        }
    }

    protected void Start()
    {
        // The manager starts inactive; Show reactivates it, and Close does nothing while it is
        // inactive in the hierarchy.
        gameObject.SetActive(false);
        _backgrounds = new Dictionary<BackgroundType, GUIFader>()
        {
            { BackgroundType.MapBackground, _mapBackground },
            { BackgroundType.PopupBackground, _popupBackground },
            { BackgroundType.BlackBackground, _blackBackground },
			{ BackgroundType.Transparent, _transparentBackground }
		};

        _scalableBackgrounds = new List<GUIFader>
        {
            _mapBackground,
            _popupBackground,
			_transparentBackground
        };

        // Runs after the tables are built, because the counter setup and the event subscription
        // iterate _backgrounds.
        InitBackgroundCallCounters();
        ChangeBackgroundsScaleIfWeb();
        SubscribeOnBackgroundEvents();
    }

    void InitBackgroundCallCounters()
    {
        foreach (var background in _backgrounds.Keys)
        {
            _backgroundsCallCount[background] = 0;
        }
    }

    void ChangeBackgroundsScaleIfWeb()
    {
        if (RuntimePlatformHelper.IsWeb || RuntimePlatformHelper.IsDesktop)
        {
            foreach (var background in _scalableBackgrounds)
            {
                // Each scalable fader needs a tk2dSprite component for its scale to be set.
                var backgroundSprite = background.GetComponent<tk2dSprite>();
                backgroundSprite.scale = WebScale;
            }
        }
    }

    void SubscribeOnBackgroundEvents()
    {
        foreach (var background in _backgrounds.Values)
        {
            // Removing before adding keeps exactly one subscription per fader even if this runs
            // again.
            background.Touched -= OnBackgroundTouched;
            background.Touched += OnBackgroundTouched;
        }
    }

    public void Show(BackgroundType backgroundType, int backgroundSortingLayer = 0)
    {
        // Activated right away, because a coroutine can only be started on an active GameObject.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        StartCoroutine(ShowCoro(backgroundType, backgroundSortingLayer));
    }

    IEnumerator ShowCoro(BackgroundType backgroundType, int backgroundSortingLayer)
    {
        _isOpening = true;

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        // In case if close was called faster than show, stop this coroutine
        if (!_isOpening || gameObject == null)
        {
            yield break;
        }

        // Set before the fade so any Close started from here on waits in InnerClose until FadeIn's
        // callback clears it.
        _fadingIn = true;
        var currentBackground = _backgrounds[backgroundType];
        // Showing the popup background twice makes its count 2; the first Close lowers it to 1 and
        // leaves it visible, and the second lowers it to 0 and fades it out.
        _backgroundsCallCount[backgroundType]++;
        currentBackground.gameObject.SetActive(true);
        // Waits one frame after activation before setting the sprite's sorting order.
        yield return new WaitForEndOfFrame();
        currentBackground.GetComponent<tk2dSprite>().SortingOrder = backgroundSortingLayer;
        yield return StartCoroutine(currentBackground.FadeIn(() => _fadingIn = false));
    }

    public void Close(BackgroundType backgroundType)
    {
        // Checks activeInHierarchy, so a close is also ignored when a parent is inactive.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StartCoroutine(InnerClose(backgroundType));
    }

    IEnumerator InnerClose(BackgroundType backgroundType)
    {
        _isOpening = false;

        if (!gameObject.activeSelf)
        {
            yield break;
        }

        while (_fadingIn)
        {
            yield return new WaitForFrame();
        }

        var currentBackground = _backgrounds[backgroundType];
        // Math.Max keeps an unmatched Close from driving the count negative; with a count of 0 it
        // falls through and fades out the background if it is active.
        _backgroundsCallCount[backgroundType] = Math.Max(0, _backgroundsCallCount[backgroundType] - 1);

        if (_backgroundsCallCount[backgroundType] > 0)
        {
            yield break;
        }

        if (!currentBackground.gameObject.activeSelf)
        {
            yield break;
        }

        currentBackground.FadeOut(null, true);
    }

    /// <param name="backgroundType"></param>
    public GameObject GetBackgroundObjByType(BackgroundType backgroundType)
    {
        // Only valid after Start has filled _backgrounds; an unknown type throws from the
        // dictionary.
        return _backgrounds[backgroundType].gameObject;
    }

    public override void Init()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Null when the object is destroyed before Start ran, so there is nothing to unsubscribe.
        if (_backgrounds == null)
        {
            return;
        }

        foreach (var background in _backgrounds.Values)
        {
            // Faders already destroyed by Unity compare equal to null and are skipped.
            if (background == null)
            {
            }
            else
            {
                background.Touched -= OnBackgroundTouched;
            }
        }
    }
}
