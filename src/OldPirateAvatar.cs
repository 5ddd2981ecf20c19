using UnityEngine;

/// <summary>
/// The classic bucket-and-figure player picture that the new pirate avatars replaced; scenes still
/// reference it, nothing calls it.
/// </summary>
public class OldPirateAvatar : MonoBehaviour
{
}
