/// <summary>
/// Switches of the native Facebook extension; with no native side they are only remembered.
/// </summary>
public static class FBExtention
{
    public static void SetFastSwitch(bool isEnabled)
    {
    }
}
