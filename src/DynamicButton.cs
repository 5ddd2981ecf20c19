using UnityEngine;

/// <summary>
/// A popup button whose label the popup sets for each message (confirm, cancel, connect...).
/// </summary>
public class DynamicButton : UIButton
{
}
