/*
 * Exposes four player-picture materials set in the inspector through read-only properties. Each
 * stays null until assigned there, and nothing here chooses between them.
 */
using UnityEngine;

/// <summary>
/// Holds the player-picture materials set in the bootstrap scene.
/// </summary>
public class AvatarMaterialContainer : MonoBehaviour, IAvatarMaterialContainer
{
    [SerializeField]
    private Material _regularMaterial;

    [SerializeField]
    private Material _nonFriendFacebookMaterial;

    [SerializeField]
    private Material _adminMaterial;

    [SerializeField]
    private Material _adminFlagMaterial;

    public Material RegularMaterial
    {
        get { return _regularMaterial; }
    }

    public Material NonFriendFacebookMaterial
    {
        get { return _nonFriendFacebookMaterial; }
    }

    public Material AdminMaterial
    {
        get { return _adminMaterial; }
    }

    public Material AdminFlagMaterial
    {
        get { return _adminFlagMaterial; }
    }
}
