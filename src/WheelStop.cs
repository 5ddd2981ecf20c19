/*
 * Serializable settings for one way the wheel comes to rest, picked by name or weight.
 */
using System;

[Serializable]
public class WheelStop {
    public string Name;
	public int Angle;
	public float Speed;
    public float Delay;
    public Easing.EaseType Ease;
    public int Weight;
	public bool SpecialOnly;
	public AudioManager.SoundFXType AdditionalSFX;
	public bool UseSFX;
	public bool ExcludeFromRandomSelection;
}
