/*
 * Unity view behind the popup manager. It builds the prefab-and-parent data for a popup, drives
 * two sets of dark backgrounds (normal and fx), and toggles the loader and a text message.
 * Background clicks from either set are raised again through the single BackgroundClicked event.
 * In Awake the prefab holder is taken from the serialized field or from a component on this
 * object.
 */
using System;
using MideRel.Extensions;
using PirateKings.Framework.Behaviours;
using PirateKings.Framework.DataTypes;
using PirateKings.GUI.Darkbackground;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using BackgroundType = PirateKings.GUI.Darkbackground.StrangeUguiDarkBackgrounds.BackgroundType;

namespace PirateKings.Framework.Views
{
    /// <summary>
    /// The popup layer: supplies each popup's prefab (the PopupPrefabsHolder list, else the resource
    /// "Popups/&lt;name&gt;") and the layer it goes under, and shows the dark backgrounds, the loader and
    /// the text message.
    /// </summary>
    public class PopupManagerView : View
    {
        private const string POPUP_RESOURCES_FOLDER = "Popups/";

        [SerializeField] private PopupPrefabsHolder _popupPrefabsHolder;
        [SerializeField] private Transform _popupLayer;
        [SerializeField] private StrangeUguiDarkBackgrounds _backgrounds;
        [SerializeField] private StrangeUguiDarkBackgrounds _fxBackgrounds;
        [SerializeField] private GameObject _loader;
        [SerializeField] private GameObject _textMessage;
        [SerializeField] private Text _textMessageText;

        public event Action<BackgroundType> BackgroundClicked;

        public bool IsTextMessageVisible { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            if (_popupPrefabsHolder == null)
            {
                _popupPrefabsHolder = GetComponent<PopupPrefabsHolder>();
            }

            // Both sets feed the same handler, so a listener learns only the background type, not
            // which set was clicked.
            foreach (var backgrounds in new[] { _backgrounds, _fxBackgrounds })
            {
                if (backgrounds != null)
                {
                    backgrounds.BackgroundClicked += OnBackgroundClicked;
                }
            }
        }

        /// <summary>
        /// The prefab and parent of a popup; the layer defaults to this view's popup layer.
        /// </summary>
        public PopupNameTypeToPrefab GetPopupIntantiateData(PopupNamesType popupName)
        {
            // A missing holder counts as having no listed entry.
            var listed = _popupPrefabsHolder != null ? _popupPrefabsHolder.GetPopupIntantiateData(popupName) : null;
            // Each part falls back on its own, so an entry with a prefab but no layer keeps its
            // prefab and gets the default layer. The layer falls back to the serialized popup
            // layer and then to this view's transform. Example: a name X with no entry loads the
            // resource at "Popups/X" and goes under the popup layer.
            var data = new PopupNameTypeToPrefab
            {
                PopupName = popupName,
                PrefabObject = listed != null && listed.PrefabObject != null
                    ? listed.PrefabObject
                    : Resources.Load<GameObject>(POPUP_RESOURCES_FOLDER + popupName),
                PopupLayer = listed != null && listed.PopupLayer != null ? listed.PopupLayer : (_popupLayer != null ? _popupLayer : transform),
            };

            if (data.PrefabObject.GetComponent<View>() == null)
            {
                UnityEngine.Debug.LogWarning("No popup prefab with a view is registered for " + popupName);
            }

            UnityEngine.Debug.Log("Popup opened: " + popupName);
            return data;
        }

        public void DisplayBackground(BackgroundType backgroundType, bool dontWaitForPreviousBackgroundHide, bool isFxBackground, bool resetBackgroundOrder)
        {
            // The fx set is used only when it is requested and assigned; otherwise the normal set
            // is used. Nothing happens when the chosen set is missing or inactive.
            var backgrounds = isFxBackground && _fxBackgrounds != null ? _fxBackgrounds : _backgrounds;
            if (backgrounds != null && backgrounds.gameObject.activeInHierarchy)
            {
                StartCoroutine(backgrounds.SetBackground(backgroundType, dontWaitForPreviousBackgroundHide, resetBackgroundOrder));
            }
        }

        public void HideBackground()
        {
            // The normal set and the fx set are cleared separately, because DisplayBackground with
            // isFxBackground false only touches the normal set.
            DisplayBackground(BackgroundType.None, false, false, false);
            if (_fxBackgrounds != null && _fxBackgrounds.gameObject.activeInHierarchy)
            {
                StartCoroutine(_fxBackgrounds.SetBackground(BackgroundType.None));
            }
        }

        public void ShowLoader()
        {
            SetActive(_loader, true);
        }

        public void HideLoader()
        {
            SetActive(_loader, false);
        }

        public void ShowTextMessage(string message)
        {
            // The flag is set even when no message object is assigned, so it tracks what was
            // requested rather than what is on screen.
            IsTextMessageVisible = true;
            if (_textMessageText != null)
            {
                _textMessageText.text = message;
            }

            SetActive(_textMessage, true);
            UnityEngine.Debug.Log("Message: " + message);
        }

        public void HideTextMessage()
        {
            IsTextMessageVisible = false;
            SetActive(_textMessage, false);
        }

        /// <summary>
        /// Toggles an optional serialized object and does nothing when it is not assigned.
        /// </summary>
        private static void SetActive(GameObject target, bool isActive)
        {
            if (target != null)
            {
                target.SetActive(isActive);
            }
        }

        private void OnBackgroundClicked(BackgroundType backgroundType)
        {
            BackgroundClicked.SafeInvoke(backgroundType);
        }
    }
}
