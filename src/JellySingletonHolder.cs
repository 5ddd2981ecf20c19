using UnityEngine;

/// <summary>
/// MonoBehaviour singleton base: Instance is the awoken object, or the first one found in the scene
/// when it is read before that object's Awake (contexts bind Instance while the scene wakes).
/// </summary>
public abstract class JellySingletonHolder<I, T> : MonoBehaviour
    where I : class
    where T : MonoBehaviour, I
{
    private static T _instance;

    public static I Instance
    {
        get
        {
            // Unity's null rule: a destroyed instance reads as null and is looked up again.
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
        Init();
    }

    public virtual void Init()
    {
    }

    protected virtual void OnDestroy()
    {
        if ((object)_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Forgets the instance and destroys its whole game object, or only this component.
    /// </summary>
    public void DestroySingletone(bool destroyGameObject)
    {
        if ((object)_instance == this)
        {
            _instance = null;
        }
        if (destroyGameObject)
        {
            Destroy(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }
}
