/*
 * Sends one fixed Open Graph GET request through the Facebook SDK, but only when the player is
 * logged into Facebook.
 */
using Facebook.Unity;
using MideRel;
using UnityEngine;

public static class OGManager
{
    public static void SendOg()
    {
        if (!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn) return;

        FB.API("/me?ck_islands:unlock?treasure_chest=http%3A%2F%2Fsamples.ogp.me%2F231224007048789", HttpMethod.GET, null);

    }
}
