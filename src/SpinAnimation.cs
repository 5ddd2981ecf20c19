/// <summary>
/// The spins-won animation (on the wheel and on the finished-island treasure).
/// </summary>
public class SpinAnimation : WheelAnimation
{
}
