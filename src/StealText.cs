using UnityEngine;

/// <summary>
/// A floating amount label (the cash won from the treasure chest); MoveTween and ScaleTween beside
/// it carry it off.
/// </summary>
[RequireComponent(typeof(MoveTween))]
[RequireComponent(typeof(ScaleTween))]
public class StealText : MonoBehaviour
{
    public exSpriteFont Text;
    public string Format = "+${0}";

    public string Value { get; private set; }

    public void UpdateText(string text)
    {
        gameObject.SetActive(true);
        Value = string.Format(Format, text);
        if (Text != null)
        {
            Text.text = Value;
            Text.Commit();
        }
        Debug.Log("Treasure chest: " + Value);
    }
}
