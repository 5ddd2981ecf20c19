using System;
using UnityEngine;

/// <summary>
/// A template popup on screen: finds its named elements and closes itself, telling whoever
/// registered for the close.
/// </summary>
public class TemplatePopupTemplate : MonoBehaviour
{
    private Action _onClose;

    public TemplatePopupElement[] GetElements()
    {
        return GetComponentsInChildren<TemplatePopupElement>(true);
    }

    /// <summary>
    /// The element with that name, or null when the popup has none.
    /// </summary>
    public TemplatePopupElement TryGetElement(string elementName)
    {
        return Array.Find(GetElements(), e => e.ElementName == elementName);
    }

    public TemplatePopupElement GetElement(string elementName)
    {
        var element = TryGetElement(elementName);
        if (element == null)
            throw new ArgumentException("The popup " + name + " has no element " + elementName);
        return element;
    }

    public void RegisterOnClose(Action onClose)
    {
        _onClose += onClose;
    }

    public void Close()
    {
        Destroy(gameObject);
        var onClose = _onClose;
        _onClose = null;
        if (onClose != null)
            onClose();
    }
}
