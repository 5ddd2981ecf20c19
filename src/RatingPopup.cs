using System.Collections;
using MideRel;
using TMPro;
using UnityEngine;

/// <summary>
/// Star rating prompt: ratings of 3 or less route to the support screen, 4 or 5 route to the store
/// screen.
/// </summary>
public class RatingPopup : MonoBehaviour
{
	public GameObject BadRatingScreen; // the screen if the user chose 3 or less
    public GameObject GoodRatingScreen; // the screen if the user chose 4/5

    public GameObject RatingScreen; // initial popup screen with stars

    public TextMeshProUGUI StarRatingText; // how many stars the user chose
    public UnityEngine.UI.Text RateUsButtonText;

    public UnityEngine.UI.Text TitleText;
    public AnalyticsPopupData _analyticsPopupData;

    [SerializeField]
    private StarsRating _ratingStars; // 5 stars component that shows the user stars, highlights them, and invokes a call when done

    [SerializeField]
    private GameObject _closePopupButton;

    [SerializeField]
    private GUIFader _fadingObject;

    private bool _didRate;

    protected void Awake()
    {
        // Subscribed once in Awake and never removed, so OnPopupClosed guards against a destroyed
        // or inactive popup.
        GUIManager.Instance.MessagePopup.OnPopupClosed += OnPopupClosed;
        _analyticsPopupData = new AnalyticsPopupData(MessagePopup.PopupType.Rating, PopupTrigger.None, -1, string.Empty, AnalyticsManager.ExtraData.Empty);
    }

    private void OnPopupClosed()
    {
        // The first check catches a destroyed component, whose Unity null check returns false even
        // though the reference is still held.
        if (!this || !gameObject || !gameObject.activeSelf)
        {
            return;
        }

        if (!_didRate)
        {
            AnalyticsManager.LogSimpleEvent(AnalyticsManager.SimpleEventType.Rating_User_Canceled);
        }
    }

    /// <summary>
    /// Resets every screen and the rated flag on each open, so a reopened popup starts from the
    /// star screen.
    /// </summary>
    public IEnumerator Show()
	{
		gameObject.SetActive(true); // making the popup not active by default in the scene and activating it only once opened
        RatingScreen.SetActive(true);  // showing the intial rating screen
        BadRatingScreen.SetActive(false);  
        GoodRatingScreen.SetActive(false);
        // Removing before adding keeps repeated opens from stacking handlers.
        JellyServiceLocator.AndroidInput.OnClosePopup -= AndroidInputOnOnClosePopup;
        JellyServiceLocator.AndroidInput.OnClosePopup += AndroidInputOnOnClosePopup;
        
	    _didRate = false;
		_ratingStars.Rated -= OnRated;
		_ratingStars.Rated += OnRated; // subscribing to that star component return call
        // Close button and stars are added after SetModal so they stay clickable while the rest of
        // the screen is blocked.
        JellyServiceLocator.InputManager.SetModal(gameObject);
        JellyServiceLocator.InputManager.AddToModal(_closePopupButton);
        _ratingStars.MakeStarsModal();
        yield return StartCoroutine(_fadingObject.FadeIn());


    }


    /// <summary>
    /// Returning true reports the back press as handled.
    /// </summary>
    private bool AndroidInputOnOnClosePopup()
    {
        GUIManager.Instance.MessagePopup.Close(AnalyticsManager.ExtraData.Empty);
        return true;
    }

    private void OnDestroy()
    {
        _ratingStars.Rated -= OnRated;
    }

    public void Close() // called when closing the popup
    {
	    AnalyticsManager.LogPopupClosed(_analyticsPopupData);
        JellyServiceLocator.AndroidInput.OnClosePopup -= AndroidInputOnOnClosePopup;
        _ratingStars.Rated -= OnRated;
        JellyServiceLocator.InputManager.ClearModal();
        gameObject.SetActive(false);
    }

    // user chose a rating
    private void OnRated(int rating)
    {
        _didRate = true;
        AnalyticsManager.LogRating(rating);
        RatingScreen.SetActive(false);
        // The threshold of 3 must match the comments on BadRatingScreen and GoodRatingScreen.
        if (rating <= 3) // if user chose 3 or less, show the screen that will lead them to the support
        {
            JellyServiceLocator.InputManager.AddToModal(BadRatingScreen.gameObject);
            BadRatingScreen.SetActive(true);
        }
        else // if the user chose 4 or 5, show the screen that will lead them the appstore
        {
            GUIManager.Instance.MessagePopup.Beams.SetActive(true);
            JellyServiceLocator.InputManager.AddToModal(GoodRatingScreen.gameObject);
            GoodRatingScreen.SetActive(true);
            StarRatingText.text = rating.ToString(); // setting the rating the user chose
            RateUsButtonText.text = PirateKingStrings.SimpleTextPopup.GooglePlayUpperCase;
            // Appends the suffix only when the title does not already end with it.
            if (!TitleText.text.EndsWith(PirateKingStrings.SimpleTextPopup.GooglePlay))
                TitleText.text += PirateKingStrings.SimpleTextPopup.GooglePlay;
        }
    }

    public void Support() // when user tries to contact support but enters a bad rating, opening support page
    {
        Application.OpenURL("https://support.example/Support.aspx");
        GUIManager.Instance.MessagePopup.Close(AnalyticsManager.ExtraData.Empty);
    }

    public void AppStore() // when the user chose good rating take him to the appsotre
    {
        ExternalLinkManager.OpenAppInStore();
        GUIManager.Instance.MessagePopup.Close(AnalyticsManager.ExtraData.Empty);
    }
}
