/*
 * A singleton popup that offers spins for watching a rewarded video. Once the video cap is
 * reached, it instead shows a countdown taken from the token timer. Init must run first: it wires
 * the back-button, floating-bottle and timer events, stores the bottles' scale, and hides the
 * object. Show fills the texts through SetContents, dims the map background, makes the buttons
 * modal and animates in. The confirm and close paths both end in ClosePopup, which fades out and
 * clears the modal only in the fade callback.
 */
using System;
using System.Collections;
using MideRel;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TimeCounter))]
[RequireComponent(typeof(GUIFader))]
public class SpinPromotionPopup : JellySingleton<SpinPromotionPopup,SpinPromotionPopup>
{
    private const string BOTTLE_POPUP_SOURCE = "Bottle";
    public event Action OnClickedGetOffers;

    public GameObject CloseButton;
    public GameObject ConfirmButton;

    public Text ConfirmButtonText;
    public Text TextLineOne;
    public Text TextLineTwo;
    public Text TimerText;

    public ScaleTween SpinBottles;
    public GameObject Beams;

    public float BottlesShowTime;
    public Easing.EaseType BottlesEaseType;
    public float BeamRotationSpeed = 5f;

    private GUIFader _guiFader;
    private Transform _beamsTranform;
    private TimeCounter _timer;
    /// <summary>
    /// The design-time scale of the bottles. Init stores it and shrinks the bottles to zero, so
    /// Show can tween from zero to this scale and ClosePopup back to zero.
    /// </summary>
    private Vector3 _spinBottlesScale;

    private int _videoSpinAward;
    private PopupTrigger _lastPopupTrigger;

    /// <summary>
    /// Caches _guiFader, _timer and the original bottle scale, all of which Show and ClosePopup
    /// rely on. The timer is seeded with the token countdown's remaining seconds.
    /// </summary>
    public override void Init()
    {
        JellyServiceLocator.AndroidInput.OnClosePopup += GotCloseEvent;
        _guiFader = GetComponent<GUIFader>();
        _spinBottlesScale = SpinBottles.transform.localScale;
        SpinBottles.transform.localScale = Vector3.zero;
        gameObject.SetActive(false);
        SubscribeToFloatingBottleCliked();
        _beamsTranform = Beams.transform;
        _timer = GetComponent<TimeCounter>();
        _timer.Init(TokenCountdown.Instance.RemainingSeconds);
        _timer.OnTimerTick += UpdateTimer;
        _timer.OnTimerDone += TimerEneded;

    }

    private void SubscribeToFloatingBottleCliked()
    {
        // Removing before adding means repeated calls leave exactly one subscription.
        JellyServiceLocator.GameplayEventBus.FloatingBottleClicked -= ShowPopupFromBottle;
        JellyServiceLocator.GameplayEventBus.FloatingBottleClicked += ShowPopupFromBottle;
    }

    private void ShowPopupFromBottle()
    {
        GameManager.Instance.StartCoroutineHelper(Show(PopupTrigger.Bottle));
    }

    /// <summary>
    /// An inactive popup is activated and the coroutine waits until the end of that frame before
    /// filling contents. The spin award is read before SetContents because the offer text formats
    /// it. The trigger is stored for CloseClicked's analytics.
    /// </summary>
    public IEnumerator Show(PopupTrigger trigger)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }
        
        _videoSpinAward = LoginResponseContainer.LoginResponse.IncentivizedOfferSpinValue;

        SetContents();

	    DarkBackgrounds.Instance.Show(DarkBackgrounds.BackgroundType.MapBackground, 2);

	    JellyServiceLocator.InputManager.SetModal(ConfirmButton.gameObject, CloseButton);
		StartCoroutine(_guiFader.FadeIn());


        SpinBottles.Play(_spinBottlesScale, BottlesShowTime, BottlesEaseType);

        IIncentiveManager incentiveManager = JellyServiceLocator.GameplayContext.GetInstance<IIncentiveManager>();
        // Uses the same cap check as SetContents, so the logged popup type matches what is shown.
        AnalyticsManager.LogPopupOpened(incentiveManager.ReachedSpinBottleRVMaxCap ?
            MessagePopup.PopupType.GetBottleIncentiveOffers30Used :
            MessagePopup.PopupType.GetIncentiveOffers,trigger);

        _lastPopupTrigger = trigger;
    }

    private void SetContents()
    {
        IIncentiveManager incentiveManager = JellyServiceLocator.GameplayContext.GetInstance<IIncentiveManager>();

        // When capped, the button says OK, the no-videos lines are shown, and the timer is made
        // visible and run. Otherwise the timer text is hidden.
        if (incentiveManager.ReachedSpinBottleRVMaxCap)
        {
            ConfirmButtonText.text = PirateKingStrings.SpinPromotionPopup.OkBtnTxt;
            TextLineOne.text = PirateKingStrings.SpinPromotionPopup.NoVideosLineOne;
            TextLineTwo.text = PirateKingStrings.SpinPromotionPopup.NoVideosLineTwo;
            TimerText.gameObject.SetActive(true);
            _timer.Run();
        }
        else
        {
            ConfirmButtonText.text = PirateKingStrings.SpinPromotionPopup.GetSpinsBtnTxt;
            TextLineOne.text = PirateKingStrings.SpinPromotionPopup.VideoOfferLineOne;
            // The plural suffix depends on the award: 1 gives an empty string, 3 gives "s".
            TextLineTwo.text = string.Format(PirateKingStrings.SpinPromotionPopup.VideoOfferLineTwoTemplate, _videoSpinAward, _videoSpinAward > 1 ? "s" : string.Empty);
            TimerText.gameObject.SetActive(false);
        }
    }

    public void OnConfirmButton()
    {
        IIncentiveManager incentiveManager = JellyServiceLocator.GameplayContext.GetInstance<IIncentiveManager>();

	    // The same cap check decides the action, so the button does what the label set by
	    // SetContents says.
	    if (incentiveManager.ReachedSpinBottleRVMaxCap)
	    {
		    CloseClicked();
	    }
	    else
	    {
            GetVideoClicked();
            
	    }

    }

    private void UpdateTimer(TimeSpan time)
    {
        // Fills hours, minutes and seconds into the template. For example, 1 h 5 min 9 s passes 1,
        // 5 and 9.
        TimerText.text = string.Format(PirateKingStrings.SpinPromotionPopup.TimerTextTemplate, time.Hours, time.Minutes, time.Seconds);
    }


    private void TimerEneded()
    {
        TimerText.text = PirateKingStrings.SpinPromotionPopup.TimerEndedText;
    }


    /// <summary>
    /// Back-button handler. It returns false while the popup is inactive, and true after closing
    /// it.
    /// </summary>
    private bool GotCloseEvent()
    {
        if (!gameObject.activeSelf)
        {
            return false;
        }

        CloseClicked();
        
        return true;
    }

    /// <summary>
    /// Steps run in this order: log the close, start ClosePopup (fade, background, timer pause),
    /// dispatch the BottleRV video signal, then notify OnClickedGetOffers subscribers, if any.
    /// </summary>
    public void GetVideoClicked()
    {
        AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.GetIncentiveOffers, AnalyticsManager.ExtraData.OpenedOfferwall);

        ClosePopup();

        PlayIncentiveVideoSignal playIncentiveVideoSignal = MideRel.JellyServiceLocator.GameplayContext.GetInstance<PlayIncentiveVideoSignal>();
        playIncentiveVideoSignal.Placement = RewardedVideoPlacementType.BottleRV;
        playIncentiveVideoSignal.Dispatch();

        
        DarkBackgrounds.Instance.Close(DarkBackgrounds.BackgroundType.MapBackground);

        if (OnClickedGetOffers != null)
        {
            OnClickedGetOffers();
        }
    }


    public void CloseClicked()
    {
        IIncentiveManager incentiveManager = JellyServiceLocator.GameplayContext.GetInstance<IIncentiveManager>();

        // The extra data is NoVideosLeft when capped and CloseButton otherwise. It is logged with
        // the trigger from the last Show.
        AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.GetIncentiveOffers,
            incentiveManager.ReachedSpinBottleRVMaxCap ?
            AnalyticsManager.ExtraData.NoVideosLeft :
            AnalyticsManager.ExtraData.CloseButton,_lastPopupTrigger,-1,string.Empty);
        ClosePopup();
    }


    /// <summary>
    /// Pausing the timer stops ticks while hidden. The modal is kept until the fade finishes and
    /// FadeOutCallback clears it.
    /// </summary>
    private void ClosePopup()
    {
        _guiFader.FadeOut(FadeOutCallback);
        DarkBackgrounds.Instance.Close(DarkBackgrounds.BackgroundType.MapBackground);
        _timer.Pause();
        SpinBottles.Play(Vector3.zero, BottlesShowTime, BottlesEaseType);
    }

    private void FadeOutCallback()
    {
        JellyServiceLocator.InputManager.ClearModal();
    }

    /// <summary>
    /// While active, the beams turn BeamRotationSpeed degrees per second around z. At the default
    /// of 5, a 0.2 s frame turns them 1 degree.
    /// </summary>
    private void Update()
    {
        if (Beams.activeSelf)
        {
            _beamsTranform.Rotate(0f,0f, BeamRotationSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Detaches from both service events so they stop calling into this destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        JellyServiceLocator.AndroidInput.OnClosePopup -= GotCloseEvent;
        UnsubscribeToFloatingBottleCliked();
        base.OnDestroy();
    }

    private void UnsubscribeToFloatingBottleCliked()
    {
        JellyServiceLocator.GameplayEventBus.FloatingBottleClicked -= ShowPopupFromBottle;
    }
}
