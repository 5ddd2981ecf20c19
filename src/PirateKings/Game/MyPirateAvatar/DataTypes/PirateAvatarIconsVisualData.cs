using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.DataTypes
{
    /// <summary>
    /// An avatar's loaded icons: its flag, face and in-bucket textures, and the in-bucket picture as a
    /// sprite for UI images.
    /// </summary>
    public class PirateAvatarIconsVisualData
    {
        public Texture2D PirateFlagTexture { get; private set; }

        public Texture2D PirateFaceTexture { get; private set; }

        public Texture2D PirateInBucketTexture { get; private set; }

        public Sprite PirateInBucketSprite { get; private set; }

        public PirateAvatarIconsVisualData(Texture2D flag, Texture2D face, Texture2D inBucket)
        {
            PirateFlagTexture = flag;
            PirateFaceTexture = face;
            PirateInBucketTexture = inBucket;
            if (inBucket != null)
            {
                PirateInBucketSprite = Sprite.Create(inBucket, new Rect(0f, 0f, inBucket.width, inBucket.height), new Vector2(0.5f, 0.5f));
            }
        }
    }
}
