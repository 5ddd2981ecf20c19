/// <summary>
/// The Android platform service bound at start-up; nothing in the game asks it for anything.
/// </summary>
public class AndroidManager
{
}
