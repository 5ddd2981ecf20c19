/*
 * An empty component that runs in edit mode; it has no fields or behavior of its own.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ExtraSpinsBubbleParticle : MonoBehaviour
{
}
