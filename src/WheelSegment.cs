/*
 * Displays one wheel segment: a skin on the mesh, an icon sprite and a text label. Setting text
 * also caps the font size, lower for words than for numbers. It also narrows the label pivot
 * horizontally once the text grows past five characters.
 */
using TMPro;
using UnityEngine;

public class WheelSegment : MonoBehaviour
{
	public const int TEXT_SQUISH_CHARACTER_THRESHOLD = 5;
	public const float TEXT_SQUISH_RATE_PER_CHAR = 0.07f;
	public const float DEFAULT_TEXT_X_SCALE = 1.01f;
	
    public const int MAX_ALPHABETIC_FONT_SIZE = 26;
    public const int MAX_NUMERIC_FONT_SIZE = 29;
    [SerializeField] private MeshRenderer 	_segmentMeshRenderer;
	[SerializeField] private SpriteRenderer 	_iconSpriteRenderer;
	[SerializeField] private TextMeshProUGUI _labelText;
	[SerializeField] private Transform _labelPivot;
	
	public MeshRenderer SegmentMeshRenderer
	{
		get { return _segmentMeshRenderer; }
	}
	
	public void SetIcon(Sprite iconSprite)
	{
		_iconSpriteRenderer.sprite = iconSprite;
	}

    public void SetAlphabeticText(string text)
    {
        SetText(text, MAX_ALPHABETIC_FONT_SIZE);
    }


    public void SetNumericText(string text)
    {
        SetText(text, MAX_NUMERIC_FONT_SIZE);
    }
    public void SetSkin(Texture skinTexture)
    {
		// Writing through material gives this renderer its own material copy, while the Material
		// overload below assigns the shared material directly.
		_segmentMeshRenderer.material.mainTexture = skinTexture;
    }

    public void SetSkin(Material skinMaterial)
    {
		_segmentMeshRenderer.sharedMaterial = skinMaterial;
    }
    
    
    private void SetText(string text, int maxFontSize)
    {
		_labelText.text = text;
		_labelText.fontSizeMax = maxFontSize;
		// The squish goes onto the pivot transform's x scale, not onto the text component.
		AdjustTextLabelXScale(text);
    }

	private float CalculateLabelPivotTransformXScale(string labelText)
	{
		var labelTextLength = labelText.Length;

		if (labelTextLength <= TEXT_SQUISH_CHARACTER_THRESHOLD)
		{
			return DEFAULT_TEXT_X_SCALE;
		}

		// Example: 6 characters give 1.01 - 0.07 = 0.94, and 10 characters give 1.01 - 0.35 =
		// 0.66.
		return DEFAULT_TEXT_X_SCALE - ((labelTextLength - TEXT_SQUISH_CHARACTER_THRESHOLD) * TEXT_SQUISH_RATE_PER_CHAR);
	}
	
	private void AdjustTextLabelXScale(string labelText)
	{
		var newScale = _labelPivot.localScale;
		newScale.x = CalculateLabelPivotTransformXScale(labelText);
		_labelPivot.localScale = newScale;
	}
}
