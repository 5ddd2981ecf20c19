/*
 * In Start, sets a ribbon sprite for the chosen colour and either writes the title or hides the
 * title object.
 */
using UnityEngine;

public class Banner : MonoBehaviour
{
    private const string BlueSpriteName = "ribbon-blue";
    private const string BlueFbSpriteName = "ribbon-blue-FB";
    private const string GreenSpriteName = "ribbon-green";
    private const string OrangeSpriteName = "ribbon-orange";
    private const string RedSpriteName = "ribbon-red";

    public tk2dSprite Sprite;

    public BannerColor Color;

    public exSpriteFont Title;

    public string TitleText;

    private void Start()
    {
        // Each enum value maps to one sprite name. A value outside these five cases leaves the
        // sprite as it was set in the scene.
        switch (Color)
        {
            case BannerColor.Blue:
                Sprite.SetSprite(BlueSpriteName);
                break;

            case BannerColor.BlueFB:
                Sprite.SetSprite(BlueFbSpriteName);
                break;

            case BannerColor.Green:
                Sprite.SetSprite(GreenSpriteName);
                break;

            case BannerColor.Orange:
                Sprite.SetSprite(OrangeSpriteName);
                break;

            case BannerColor.Red:
                Sprite.SetSprite(RedSpriteName);
                break;
        }

        // A null or empty TitleText hides the title object rather than showing blank text.
        if (!string.IsNullOrEmpty(TitleText))
        {
            Title.text = TitleText;
            Title.Commit();
        }
        else
        {
            Title.gameObject.SetActive(false);
        }
    }

    public enum BannerColor
    {
        Blue,
        BlueFB,
        Green,
        Orange,
        Red
    }
}
