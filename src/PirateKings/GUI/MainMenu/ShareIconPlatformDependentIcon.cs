/*
 * At start, sets the Image on this object to the Android icon. A Button component is required on
 * the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
	[RequireComponent(typeof(Button))]
	public class ShareIconPlatformDependentIcon : MonoBehaviour
	{
		[SerializeField] private Sprite _androidIcon;
		[SerializeField] private Sprite _iOsIcon;

		private void Start()
		{
			var image = GetComponent<Image>();
			image.sprite = _androidIcon;
		}
	}
}
