/*
 * Inspector-edited list of locally shipped avatar descriptors. It is searched by avatar id to say
 * whether an avatar is local, to give its version and to return its descriptor.
 */
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Config
{
    /// <summary>
    /// The Local asset file for all the local bundles of the pirate system
    /// </summary>
    public class PirateAvatarLocalAssetBundleProviderConfig : MonoBehaviour
    {
        [SerializeField]
        private LocalPirateAvatarBundleDescriptor[] _localPirateAvatars;

        public bool IsAvatarLocal(string avatarId)
        {
            var avatarDescriptor = GetDescriptorById(avatarId);
            return avatarDescriptor != null;
        }

        public int GetAvatarVersion(string avatarId)
        {
            var avatarDescriptor = GetDescriptorById(avatarId);
            if (avatarDescriptor == null)
            {
                // -1 marks an id with no local descriptor.
                return -1;
            }
            return avatarDescriptor.AssetBundleVersion;
        }

        public LocalPirateAvatarBundleDescriptor GetDescriptorById(string avatarId)
        {
            // Linear scan that returns the first descriptor whose id matches by case-sensitive
            // ordinal comparison, or null when none does.
            foreach (var avatarDescriptor in _localPirateAvatars)
            {
                if (avatarDescriptor.AvatarId.Equals(avatarId))
                {
                    return avatarDescriptor;
                }
            }
            return null;
        }
    }
}
