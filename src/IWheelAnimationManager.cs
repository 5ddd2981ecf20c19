/// <summary>
/// The win animations played on the wheel (steal, spins, shield).
/// </summary>
public interface IWheelAnimationManager
{
    ShieldAnimation Shield { get; }
    void ShowWheelAnimation(WheelAnimationType wheelAnimationType);
    void HideWheelAnimation(WheelAnimationType wheelAnimationType);
    bool IsPlaying();
    bool IsPlaying(WheelAnimationType wheelAnimationType);
    float GetAnimationLength(WheelAnimationType wheelAnimationType);
}
