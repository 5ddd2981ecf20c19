using UnityEngine;

/// <summary>
/// Shorthand for a singleton whose Instance is typed as the class itself; it shares the storage of
/// JellySingletonHolder&lt;T, T&gt;.
/// </summary>
public abstract class JellySingletonHolder<T> : JellySingletonHolder<T, T>
    where T : MonoBehaviour
{
}
