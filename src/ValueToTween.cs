/// <summary>
/// Component that tweens a float; the owner applies the value in OnValueChanged.
/// </summary>
public class ValueToTween : FloatJellyTween
{
}
