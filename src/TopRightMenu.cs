using UnityEngine;

/// <summary>
/// The top-right corner menu of the main screen, with the store's buy button that transitions hide.
/// </summary>
public class TopRightMenu : MonoBehaviour
{
    public GameObject BuyButton;

    private bool _isBuyButtonActive = true;

    public void SetBuyButtonActive(bool isActive)
    {
        _isBuyButtonActive = isActive;
        UpdateVisual();
    }

    /// <summary>Shows the menu with the buy button as last set.</summary>
    public void UpdateVisual()
    {
        gameObject.SetActive(true);
        if (BuyButton != null)
        {
            BuyButton.SetActive(_isBuyButtonActive);
        }
    }
}
