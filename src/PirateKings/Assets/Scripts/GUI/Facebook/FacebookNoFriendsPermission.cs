/*
 * Asks for the Facebook friends permission. Only on success does it log the granted permission,
 * mark the save as connected and reload the preloader scene; a refusal changes nothing.
 */
using MideRel;
using MideRel.Facebook.DataTypes.SdkCallResults;
using UnityEngine;
using PirateKings.Game.Gameplay;

namespace PirateKings.Assets.Scripts.GUI.Facebook
{
    public class FacebookNoFriendsPermission : MonoBehaviour
    {
        public void GrantFriendsPermission()
        {
            JellyServiceLocator.PirateKingsFacebook.AskForFriendsPermission(
                (success, callResult) =>
                {
                    if (success)
                    {
                        AnalyticsManager.LogPopupClosed(
                            MessagePopup.PopupType.FB_FriendPermissions,
                            AnalyticsManager.ExtraData.PermissionsGranted,
                            PopupTrigger.Leaderboard);

                        SaveManager.IsConnectedToFacebook = true;

                        Application.LoadLevel(PirateKingsSceneIndexes.PRELOADER_SCENE_INDEX);
                    }
                });
        }
    }
}
