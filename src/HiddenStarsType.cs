using System;

/// <summary>
/// Bit set of the hidden stars the player has found; the server sends the bits as a number.
/// </summary>
[Flags]
public enum HiddenStarsType
{
    None = 0,
}
