/*
 * Binds a toggle to a saved preference for sending the fourth shield. Awake hides the object when
 * either the fourth-shield or gifting flag is off, then loads the saved value into the toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using PirateKings.UGUi;

public class SendFourthShieldGuiController : MonoBehaviour
{
	[SerializeField] private ToggleOnOff _autoSpinToggleButton;
	[SerializeField] private Toggle _toggle;

	private void Awake()
	{
		var variables = LoginResponseContainer.LoginResponse.Variables;
		if (!variables.fourth_shield_enabled || !variables.gifting_enabled)
		{
			gameObject.SetActive(false);
		}

		// Runs even when the object was just hidden, so the toggle still reflects the saved
		// preference.
		_toggle.isOn = IsSendFourthShieldActiveUserCtrl;
	}

	public bool IsSendFourthShieldActiveUserCtrl
	{
		get { return SaveManager.GetFourthShieldActiveUserCtrl(); }
		set { SaveManager.SetFourthShieldActiveUserCtrl(value);}
	}

	public void OnSwitchToggle(bool isActive)
	{
		// Persists through SaveManager via the property setter, reading the toggle's current
		// state.
		IsSendFourthShieldActiveUserCtrl = _toggle.isOn;
	}
}
