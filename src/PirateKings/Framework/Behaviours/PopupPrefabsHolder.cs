namespace PirateKings.Framework.Behaviours
{
    using System.Collections.Generic;

    using DataTypes;

    using UnityEngine;

    /// <summary>
    /// Stores prefab paths for all popup names.
    /// </summary>
    public class PopupPrefabsHolder : MonoBehaviour
    {
        #region Constants and Fields

        /// <summary>
        ///  Popup name to prefab path.
        /// </summary>
        [SerializeField]
        private List<PopupNameTypeToPrefab> _popupNameToPrefabs = null;

        /// <summary>
        ///  Popup name to prefab data cache.
        /// </summary>
        private IDictionary<PopupNamesType, PopupNameTypeToPrefab> _popupNameToPrefabsCache;

        #endregion

        #region Public methods

        /// <summary>
        /// Awake this instance.
        /// </summary>
        public void Awake()
        {
            // The lookup cache is built once in Awake; entries added to the serialized list later
            // are not seen until a new instance wakes.
            _popupNameToPrefabsCache = CachePopupNamesToPrefabs();
        }


        /// <summary>
        /// Caches popup name to prefab data. 
        /// </summary>
        /// <returns>
        /// The popup name to prefab data.
        /// </returns>
        private IDictionary<PopupNamesType, PopupNameTypeToPrefab> CachePopupNamesToPrefabs()
        {
            // A null serialized list yields an empty map, so every lookup then returns null
            // instead of throwing.
            var portNameToPortPrefabDataLocal = new Dictionary<PopupNamesType, PopupNameTypeToPrefab>();

            if (_popupNameToPrefabs != null)
            {
                foreach (PopupNameTypeToPrefab data in _popupNameToPrefabs)
                {
                    // Add throws on a duplicate PopupName, so two list entries for the same popup
                    // break Awake and leave the cache unset.
                    portNameToPortPrefabDataLocal.Add(data.PopupName, data);
                }
            }

            return portNameToPortPrefabDataLocal;
        }

        /// <summary>
        /// Return instantiate data request.
        /// </summary>
        /// <param name="popupName"> The popup name. </param>
        /// <returns> The popup instantiate data.</returns>
        public PopupNameTypeToPrefab GetPopupIntantiateData(PopupNamesType popupName)
        {
            PopupNameTypeToPrefab popupData;
            // An unknown name leaves popupData null; callers must handle a null result.
            _popupNameToPrefabsCache.TryGetValue(popupName, out popupData);

            if (popupData == null)
            {
                return null;
            }

            return popupData;
        }
        #endregion
    }
}
