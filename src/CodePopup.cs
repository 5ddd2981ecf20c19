/*
 * Picks which background sprite a fading popup shows for a code message, using one of two named
 * sprites.
 */
using UnityEngine;

public class CodePopup : FadingPopup 
{
	public enum CodeMessageType
	{
		Problem,
		AlreadyUsed
	}

	private const string PROBLEM_TEXTURE = "Settings_code2_popup_bgtext";
	private const string ALREADY_USED_TEXTURE = "Settings_code_popup_bgtext";

	public void SetMessageType(CodeMessageType codeMessageType)
	{
		// Any value outside the two listed cases leaves the current sprite unchanged.
		switch (codeMessageType)
		{
			case CodeMessageType.Problem:
				_sprite.SetSprite(PROBLEM_TEXTURE);
				break;
			case CodeMessageType.AlreadyUsed:
				_sprite.SetSprite(ALREADY_USED_TEXTURE);
				break;
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}
}
