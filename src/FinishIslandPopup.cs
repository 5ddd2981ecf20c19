/*
 * Shows the finish-island reward text and effects, and refreshes the matching UI once the message
 * popup closes. Show subscribes to the message popup's closing and closed events, and each handler
 * unsubscribes itself, so each fires once per Show. With an amount of 2500 and a type of "Spins",
 * the text reads "You received 2,500 spins!". On close, "spins" refreshes the spin bar and "cash"
 * refreshes the cash display; any other type updates nothing.
 */
using MideRel;
using UnityEngine;

public class FinishIslandPopup : MonoBehaviour
{
    public string UnformattedRewardText = "You received {0} {1}!";
    public exSpriteFont PrizeText;

    public void Show()
    {
        gameObject.SetActive(true);
        JellySingletonHolder<FXManager, FXManager>.Instance.ShowFinishIslandFx();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.OnPopupClosed += OnPopupClosed;
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.OnPopupClosing += OnPopupClosing;
        gameObject.SetActive(true);

        ClientABVariables variables = LoginResponseContainer.LoginResponse.Variables;
        PrizeText.text = string.Format(UnformattedRewardText, variables.finish_island_reward_amount.ToString("N0"), variables.finish_island_reward_type.ToLower());
        PrizeText.Commit();
    }

    private void OnPopupClosing()
    {
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.OnPopupClosing -= OnPopupClosing;
        JellySingletonHolder<FinishIslandFxObject, FinishIslandFxObject>.Instance.Hide();
    }

    private void OnPopupClosed()
    {
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.OnPopupClosed -= OnPopupClosed;

        CKMClient client = JellyServiceLocator.CkmClient;
        ClientABVariables variables = LoginResponseContainer.LoginResponse.Variables;

        // The reward type is lower-cased, so "Cash" and "CASH" both match the "cash" case.
        switch (variables.finish_island_reward_type.ToLower())
        {
            case "spins":
                SpinBar instance = JellySingletonHolder<SpinBar, SpinBar>.Instance;
                instance.UpdateSpinsBarVisual(client.LatestPlayerImage.Spins);
                break;

            case "cash":
                JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(client.LatestPlayerImage.Cash);
                break;
        }
    }
}
