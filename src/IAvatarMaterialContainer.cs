using UnityEngine;

/// <summary>
/// The materials a player picture or flag is drawn with, chosen by who the player is.
/// </summary>
public interface IAvatarMaterialContainer
{
    Material RegularMaterial { get; }
    Material NonFriendFacebookMaterial { get; }
    Material AdminMaterial { get; }
    Material AdminFlagMaterial { get; }
}
