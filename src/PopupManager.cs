/*
 * Instantiates one avatar popup prefab at a time, places it under a scene object found by name,
 * and shows it with the caller's data. While a popup instance exists, every further show request
 * is dropped rather than queued. The manager listens for the popup's destroy event. On that event
 * it forgets the instance and reports the popup's type to the gameplay event bus. It then resets
 * the dark background through a coroutine if asked to.
 */
using System;
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.GUI.Darkbackground;
using PirateKings.GUI.Popups;
using PirateKings.GUI.Popups.Base;
using UnityEngine;

public class PopupManager : MonoBehaviour
{
	[SerializeField] private NewAvatarPopup _newAvatarPopupPrefab;
	[SerializeField] private DuplicateAvatarPopup _duplicateAvatarPopupPrefab;
	[SerializeField] private FirstTimeAvatarPopup _firstTimeAvatarPopup;
	
	/// <summary>
	/// The single live popup. A non-null value blocks new popups until PopupOnDestroyed clears it.
	/// </summary>
	private AbstractPopup _currentPopup;

	private bool IsPopupAlive
	{
		get
		{
			return _currentPopup != null;
		}
	}

	public void ShowNewAvatarPopup(PirateAvatarReceiveSequenceData sequenceData)
	{
	    InternalShowPopup(sequenceData, _newAvatarPopupPrefab, "FX UI Canvas");
    }
	public void ShowDuplicateAvatarPopup(PirateAvatarReceiveSequenceData sequenceData)
	{
	    InternalShowPopup(sequenceData, _duplicateAvatarPopupPrefab, "FX UI Canvas");
	}
	public void ShowFirstTimeAvatarPopup(FirstTimeAvatarPayload firstTimeAvatarPayload)
	{
	    InternalShowPopup(firstTimeAvatarPayload, _firstTimeAvatarPopup, "UI Canvas");
	}
	
	/// <summary>
	/// The reference is stored before SetParent because SetParent moves _currentPopup. Removing the
	/// handler before adding it keeps it from being attached twice. Show runs last, after the
	/// handler is attached.
	/// </summary>
	private void InternalShowPopup(object data ,AbstractPopup abstractPopup, string parentObjectName = "")
	{
	    if (IsPopupAlive)
	    {
	        return;
	    }

	    _currentPopup = CreateNewPopup(abstractPopup);
	    SetParent(parentObjectName);
	    _currentPopup.OnDestroyed -= PopupOnDestroyed;
	    _currentPopup.OnDestroyed += PopupOnDestroyed;
	    _currentPopup.Show(data);
    }

    /// <summary>
    /// An empty name keeps the popup under this manager's transform. Passing false keeps the
    /// popup's local layout relative to its new parent.
    /// </summary>
    private void SetParent(string parentObjectName)
    {
        Transform parentTransform = transform;
        if (!string.IsNullOrEmpty(parentObjectName))
        {
            parentTransform = GameObject.Find(parentObjectName).transform;
        }
        _currentPopup.transform.SetParent(parentTransform, false);
    }

    /// <summary>
    /// The type is read before the reference is nulled. Because _currentPopup is already null when
    /// the bus is told, a listener could open a new popup at once.
    /// </summary>
    private void PopupOnDestroyed(bool closeUguiDarkBackground)
    {
        _currentPopup.OnDestroyed -= PopupOnDestroyed;
        Type popupType = _currentPopup.GetType();
        _currentPopup = null;
                
        JellyServiceLocator.GameplayEventBus.ReportAbstractPopupDestoryed(popupType);

        if (UguiDarkBackgrounds.Instance != null && closeUguiDarkBackground)
        {
            MideRel.Utils.JBMonoHelper.HelperGameObject.StartCoroutine(PirateKings.GUI.Darkbackground.UguiDarkBackgrounds.Instance.SetBackground(PirateKings.GUI.Darkbackground.UguiDarkBackgrounds.BackgroundType.None));
        }
    }

    private AbstractPopup CreateNewPopup(AbstractPopup popupPrefab)
    {
	    var newPopup = Instantiate(popupPrefab);
	    return newPopup;
    }
}
