/*
 * String keys for pirate-avatar assets in three groups: suffixes for cached files, asset names
 * inside the bundles, and bundle names or name postfixes.
 */
namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public static class PirateAvatarAssetBundleKeys
    {
        //suffixes for cached files
        public const string PIRATE_AVATAR_FLAG_ASSET_SUFIX = "_flag";
        /// <summary>
        /// The icon and flag suffixes differ, so a flag and an icon cached for the same avatar do
        /// not share a suffix.
        /// </summary>
        public const string PIRATE_AVATAR_ICON_ASSET_SUFIX = "_icon";

        //asset names in Unity prefabs. Usually should also be accessed from manifest itself. 
        public const string PIRATE_AVATAR_FLAG_ASSET_NAME = "pirate_avatar_flag";
        public const string PIRATE_AVATAR_FACE_ASSET_NAME = "pirate_avatar_face";
        public const string PIRATE_AVATAR_IN_BUCKET_ASSET_NAME = "pirate_avatar_in_bucket";
        public const string PIRATE_AVATAR_STAND_POSE_ASSET_NAME = "pirate_avatar_stand";


        /// <summary>
        /// Character assets form their own group of atlas, material, prefab and
        /// animation-controller names, separate from the face, flag, bucket and stand-pose names
        /// above.
        /// </summary>
        public const string PIRATE_CHARACTER_PARTS_ATLAS_ASSET_NAME = "pirarte_avatar_parts_atlas";
        public const string PIRATE_CHARACTER_MATERIAL_ASSET_NAME = "pirate_avatar_material";
        public const string PIRATE_CHARACTER_PREFAB_ASSET_NAME = "pirate_avatar_prefab";
        public const string PIRATE_CHARACTER_SPINE_ANIMATION_CONTROLLER_ASSET_NAME = "pirate_avatar_animation_controller";

        //asset bundle names; constant bundles specified in bootstrapper
        public const string PIRATE_AVATARS_ICONS_AND_FLAGS_ASSET_BUNDLE_NAME = "pirate_avatar_icons_and_flags";
        /// <summary>
        /// These two are only the ends of bundle names, unlike the complete icons-and-flags bundle
        /// name above.
        /// </summary>
        public const string PIRATE_AVATARS_CHARACTER_ASSET_BUNDLE_NAME_POSTFIX = "character";
        public const string PIRATE_AVATARS_ICONS_ASSET_BUNDLE_NAME_POSTFIX = "icons";
    }
}
