/*
 * A clickable popup element that TemplatePopupConfig drives by name. It holds text, sprite, color,
 * visibility and one-shot click callbacks. ElementName is the serialized name, or the GameObject's
 * name when that is empty. The text and sprite components are looked up once, on the first setter
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


public class TemplatePopupElement : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    string _elementName;

    /// <summary>
    /// Callbacks added by AddOnClick wait here until the next click runs and removes them.
    /// </summary>
    Queue<Action> _onClickCallbackQueue = new Queue<Action>();

    public string ElementName => String.IsNullOrEmpty(_elementName) ? name : _elementName;

    UnityEngine.UI.Text _text;
    SpriteRenderer _spriteRend;

    bool _isCached = false;

    public void OnPointerClick(PointerEventData e)
    {
        // The callbacks queued before the click are removed and run, so later clicks do nothing until
        // callbacks are added again.
        var count = _onClickCallbackQueue.Count;
        // The count is taken before the loop, so a callback that enqueues another waits for the
        // next click. For example, with Close and an action queued, both run once and the queue
        // ends empty.
        while (count-- > 0)
        {
            var cb = _onClickCallbackQueue.Dequeue();
            cb();
        }
    }

    /// <summary>
    /// The lookup runs once. After that the stored references are reused, even if components change
    /// later.
    /// </summary>
    void CacheComponentsIfNeeded()
    {
        if (_isCached) return;

        _spriteRend = GetComponent<SpriteRenderer>();
        _text = GetComponent<UnityEngine.UI.Text>();

        _isCached = true;
    }

    public void SetSprite(Sprite sprite)
    {
        CacheComponentsIfNeeded();
        _spriteRend.sprite = sprite;
    }

    public void SetColor(Color color)
    {
        CacheComponentsIfNeeded();
        _spriteRend.color = color;
    }

    public void SetText(string text)
    {
        CacheComponentsIfNeeded();
        _text.text = text;
    }

    public void AddOnClick(Action onClick)
    {
        CacheComponentsIfNeeded();
        _onClickCallbackQueue.Enqueue(onClick);
    }

    public void SetVisible(bool value)
    {
        CacheComponentsIfNeeded();
        gameObject.SetActive(value);
    }
}
