/*
 * Holds the inspector-assigned asset references and version for one locally bundled avatar, which
 * PirateAvatarLocalAssetBundleProviderConfig looks up by id. All members are read-only getters
 * over serialized fields.
 */
using System;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Config
{
    /// <summary>
    /// Serializable so arrays of descriptors can be edited inside the config component in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class LocalPirateAvatarBundleDescriptor
    {
        /// <summary>
        /// Matched by exact string equality in GetDescriptorById. When two descriptors share an id,
        /// the first one in the array wins and the later one is never returned.
        /// </summary>
        [SerializeField]
        private string _avatarId;

        /// <summary>
        /// Reported by GetAvatarVersion as the preloadable version of this local avatar.
        /// </summary>
        [SerializeField]
        private int _assetBundleVersion;

        [SerializeField]
        private Texture2D _pirateFlagTexture;

        [SerializeField]
        private Texture2D _pirateFaceTexture;

        [SerializeField]
        private Texture2D _pirateInBucketTexture;

        /// <summary>
        /// The local manager puts this sprite into the stand pose package. The atlas texture and
        /// animation controller below are exposed but are not copied into any package that manager
        /// builds.
        /// </summary>
        [SerializeField]
        private Sprite _pirateStandPose;

        [SerializeField]
        private Texture2D _pirateCharacterPartsAtlasTexture;

        [SerializeField]
        private GameObject _pirateCharacterPrefab;

        [SerializeField]
        private Material _pirateCharacterMaterial;

        [SerializeField]
        private UnityEngine.Object _pirateCharacterAnimationController;

        public int AssetBundleVersion
        {
            get { return _assetBundleVersion; }
        }

        public string AvatarId
        {
            get { return _avatarId; }
        }

        public Texture2D PirateFlagTexture
        {
            get { return _pirateFlagTexture; }
        }

        public Texture2D PirateFaceTexture
        {
            get { return _pirateFaceTexture; }
        }

        public Texture2D PirateInBucketTexture
        {
            get { return _pirateInBucketTexture; }
        }

        public Texture2D PirateCharacterPartsAtlasTexture
        {
            get { return _pirateCharacterPartsAtlasTexture; }
        }

        public Sprite PirateStandPoseSprite
        {
            get { return _pirateStandPose; }
        }

        public GameObject PirateCharacterPrefab
        {
            get { return _pirateCharacterPrefab; }
        }

        public Material PirateCharacterMaterial
        {
            get { return _pirateCharacterMaterial; }
        }

        public UnityEngine.Object PirateCharacterAnimationController
        {
            get { return _pirateCharacterAnimationController; }
        }
    }
}
