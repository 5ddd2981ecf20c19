/*
 * Shows or hides its indicator by toggling its own GameObject.
 */
using UnityEngine;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuRepeirIndicator : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
