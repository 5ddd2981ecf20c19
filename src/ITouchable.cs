/// <summary>
/// A world object the legacy input manager taps: OnTouch when the finger goes down on it, OnRelease
/// when it lifts.
/// </summary>
public interface ITouchable
{
    void OnTouch();

    void OnRelease();
}
