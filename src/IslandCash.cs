/*
 * Shows a number as a sprite-font label that fades in and drops into place above a stretching
 * shadow. Awake records the authored position as the target and moves the label 10 units higher,
 * and OnEnable resets it there, invisible and without shadow. Show maps the text to font glyphs
 * and sizes the shadow from the rendered width. It then tweens alpha and position together, and
 * each alpha step also narrows the shadow toward its final width.
 */
using UnityEngine;

[RequireComponent(typeof(exSpriteFont))]
[RequireComponent(typeof(ValueToTween))]
[RequireComponent(typeof(MoveTween))]
public class IslandCash : MonoBehaviour
{
    /// <summary>
    /// Each value is a code offset added to a character's value in UpdateText. With digits at 0 to
    /// 9 and the comma at 10, the three ranges do not overlap.
    /// </summary>
    public enum TextTypes
    {
        Left = 40,
        Center = 60,
        Right = 80
    }

    public TextTypes TextType;

    private exSpriteFont _text;
    private ValueToTween _valueToTween;
    private MoveTween _moveTween;

    private Vector3 _targetPosition;
    private Vector3 _initialPosition;
    private Transform _transform;
    public GameObject Shadow;
    private int _islandIndex;
    private Vector3 _finalShadowScale;
    private Vector3 _startShadowScale;
    public float ShadowScaleMultiplier = 2f;

    void Awake()
    {
        _text = GetComponent<exSpriteFont>();
        _moveTween = GetComponent<MoveTween>();
        _valueToTween = GetComponent<ValueToTween>();
        _valueToTween.OnValueChanged += ValueChanged;
        _transform = transform;

        _targetPosition = _transform.localPosition;
        Vector3 position = _transform.localPosition;
        position.y += 10f;
        _transform.localPosition = position;
        _initialPosition = _transform.localPosition;

    }

    void OnEnable()
    {
        SetAlpha(0);
        _transform.localPosition = _initialPosition;
        Shadow.SetActive(false);
    }

    void ValueChanged(float newVal)
    {
        SetAlpha(newVal);
        // At alpha 0 the shadow's x scale is 1.5 times its final width, and at alpha 1 it is the
        // final width.
        Shadow.transform.localScale = Vector3.Lerp(_startShadowScale, _finalShadowScale, newVal);
    }

    void SetAlpha(float alpha)
    {
        Color col = _text.botColor;
        Color colTop = _text.topColor;
        Color outColor = _text.outlineColor;
        Color shadColor = _text.shadowColor;
        col.a = outColor.a = shadColor.a = colTop.a = alpha;

        _text.botColor = col;
        _text.topColor = colTop;
        _text.outlineColor = outColor;
        _text.shadowColor = shadColor;
        _text.Commit();
    }

    public void Show(int islandIndex, string text)
    {
        _islandIndex = islandIndex;
        // UpdateText must run before the tween starts, because ValueChanged reads the shadow
        // scales it sets.
        UpdateText(text);
        _valueToTween.Play(0f, 1f, 0.5f, Easing.EaseType.EaseOutExpo, 0f, true);
        _moveTween.Play(_targetPosition, 0.5f, Easing.EaseType.EaseOutBack,0, true);
    }

    void UpdateText(string text)
    {
        // Left and Center text is reversed before mapping, so "120" is mapped as "021". Right
        // keeps the written order.
        if (TextType == TextTypes.Left || TextType == TextTypes.Center)
        {
            char[] charArray = text.ToCharArray();
            System.Array.Reverse(charArray);
            text = new string(charArray);
        }

        string sendText = string.Empty;
        char[] chars = text.ToCharArray();
        int charVal;

        for (int i = 0; i < chars.Length; i++)
        {
            // With Center, '2' gives 60 + 2 = 62 and ',' gives 60 + 10 = 70.
            charVal = (int)TextType + ReturnCharValue(chars[i]);
            sendText = sendText.Insert(sendText.Length, ((char)charVal).ToString());
        }


        _text.text = sendText;
        _text.Commit();

        _finalShadowScale = Shadow.transform.localScale;
        // Width is read after Commit, so it reflects the new text. A label 20 wide with multiplier
        // 2 ends at x 40 and starts at 60.
        _finalShadowScale.x = _text.boundingRect.width * ShadowScaleMultiplier;
        _startShadowScale = _finalShadowScale;
        _startShadowScale.x *= 1.5f;
        Shadow.transform.localScale = _startShadowScale;
        Shadow.SetActive(true);
    }
    public float GetTextWidth()
    {
        return _text.boundingRect.width;
    }

    int ReturnCharValue(char charVal)
    {
        if (charVal == ',')
            return 10;

        // Subtracting the code of '0' turns '7' into 7.
        return charVal - 48;
    }
}
