/// <summary>
/// Text helpers for display: right-to-left names are shown as given (no glyph shaping here).
/// </summary>
public static class Localization
{
    public static string FixRightToLeft(string text)
    {
        return text ?? string.Empty;
    }
}
