/*
 * Unity view for the indicator column. It exposes the three placeholders and three indicator
 * prefabs as public fields for its mediator, and wraps position, interactivity and visibility so
 * the column can be slid and toggled. Position goes through the RectTransform when there is one
 * and otherwise falls back to the plain transform's local position.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework.Views.Indicators
{
    /// <summary>
    /// The column of feature indicators beside the wheel: three placeholders that the mediator
    /// fills with the power-ups, gifting and friends indicator prefabs, slid in and out with the
    /// wheel screen.
    /// </summary>
    public class GameIndicatorsView : View
    {
        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private CanvasGroup _canvasGroup;

        public Transform FirstIconPlaceholder;
        public Transform SecondPlaceholder;
        public Transform ThirdPlaceholder;
        public GameObject PowerupsIndicatorPrefab;
        public GameObject GiftingIndicatorPrefab;
        public GameObject FriendsConnectorIndicatorPrefab;

        private RectTransform RectTransform
        {
            // Uses the serialized reference if it is set; otherwise it looks up the component and
            // stores it in the field once found.
            get { return _rectTransform != null ? _rectTransform : (_rectTransform = GetComponent<RectTransform>()); }
        }

        public Vector2 AnchoredPosition
        {
            // Without a RectTransform the local position is read instead, and the Vector2 cast
            // drops its z value.
            get { return RectTransform != null ? RectTransform.anchoredPosition : (Vector2)transform.localPosition; }
        }

        public void SetAnchoredPosition(Vector2 position)
        {
            if (RectTransform != null)
                RectTransform.anchoredPosition = position;
            else
                transform.localPosition = position;
        }

        public void SetInteractable(bool isInteractable)
        {
            // Both flags follow the argument, so a disabled column neither reacts to input nor
            // catches clicks. Without a CanvasGroup the call does nothing.
            if (_canvasGroup != null)
            {
                _canvasGroup.interactable = isInteractable;
                _canvasGroup.blocksRaycasts = isInteractable;
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
