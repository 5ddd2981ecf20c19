// The core loop's part of scene 2 and its prefabs: the wheel's button, attack, raid, prize table and news, wired as the scene would be.
using System;
using UnityEngine;

public static partial class GameScenes
{
	static partial void WireCoreLoop()
	{
		var wheel = EngineHost.FindByName("Wheel")?.GetComponent(GameType("Wheel"));
		if (wheel == null)
			return;
		// The wheel's button: the player taps "WheelButton"; its click clip calls the spin at its press frame.
		var button = (Component)Get(wheel, "_wheelButton");
		button.name = "WheelButton";
		var click = button.GetComponent<Animation>()["ButtonClick"].clip;
		click.length = 0.3f;
		click.AddEvent(new AnimationEvent { time = 0.1f, functionName = "OnAnimationButtonPress" });
		var effect = (Component)Get(button, "_buttonAutoSpinEffect");
		var hsv = (Component)Get(effect, "_pirateButtonHsv");
		Set(hsv, "_buttonHueRenderer", hsv.gameObject.AddComponent<MeshRenderer>());
		// The result slot's glow fades in and out.
		Set(Get(wheel, "WheelSlotGlow"), "GlowEffect", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)));
	}

	static partial void PrefabsCoreLoop()
	{
	}
}
