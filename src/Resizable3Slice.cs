using UnityEngine;

/// <summary>
/// A three-part sprite (ends plus a stretched middle), such as the top menu's scroll fold.
/// </summary>
public class Resizable3Slice : MonoBehaviour
{
}
