using System;
using MideRel;

/// <summary>
/// Posts a brag about an attack or a raid on the wall of the Facebook friend it was done to.
/// </summary>
public static class BragManager
{
    public enum BragType
    {
        Steal,
        DamageIsland,
        DestroyIsland,
        AttackShield,
        AttackDamage,
        AttackDestroy,
    }

    /// <summary>Set while a brag post is in flight, so leaving the app for the share dialog keeps auto spin on.</summary>
    public static bool IsBraggingInitiated { get; set; }

    /// <summary>The parameter is the amount stolen or the item attacked, already formatted.</summary>
    public static void Brag(string friendFacebookId, BragType bragType, string parameter, Action<bool, string, string> callback)
    {
        var facebook = JellyServiceLocator.PirateKingsFacebook;
        if (facebook == null || !facebook.IsLoggedIn)
        {
            if (callback != null)
            {
                callback(false, string.Empty, "not logged in to Facebook");
            }
            return;
        }

        var link = LoginResponseContainer.LoginResponse.Variables.share_game_link;
        var description = GetDescription(bragType, parameter);
        Debugger.Log(string.Format("[Brag] Posting to {0}: {1}", friendFacebookId, description));
        facebook.PostOnWall(friendFacebookId, link, "Come and take revenge!", string.Empty, description, string.Empty, callback: callback);
    }

    private static string GetDescription(BragType bragType, string parameter)
    {
        switch (bragType)
        {
            case BragType.Steal:
                return string.Format("I just raided {0} coins from your island!", parameter);
            case BragType.DestroyIsland:
            case BragType.AttackDestroy:
                return string.Format("I just destroyed your {0}!", parameter);
            case BragType.AttackShield:
                return "Your shield blocked my attack this time...";
            default:
                return string.Format("I just damaged your {0}!", parameter);
        }
    }
}
