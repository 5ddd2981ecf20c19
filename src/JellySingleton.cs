using UnityEngine;

/// <summary>
/// Scene singleton of the game: Instance is typed I and found lazily (see JellySingletonHolder).
/// </summary>
public abstract class JellySingleton<I, T> : JellySingletonHolder<I, T>
    where I : class
    where T : MonoBehaviour, I
{
}
