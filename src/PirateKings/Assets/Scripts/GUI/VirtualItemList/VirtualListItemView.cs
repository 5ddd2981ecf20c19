using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.VirtualItemList
{
    /// <summary>
    /// One item of a virtual list, showing the data it was last refreshed with.
    /// </summary>
    public abstract class VirtualListItemView<T> : MonoBehaviour
    {
        public T Data { get; private set; }

        public virtual void Refresh(T data)
        {
            Data = data;
        }
    }
}
