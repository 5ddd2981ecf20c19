using UnityEngine;

namespace MideRel.Textures.Composites
{
    /// <summary>
    /// The outcome of a batch load: Textures[i] belongs to the i-th requested address and is null
    /// when neither it nor a fallback could be had.
    /// </summary>
    public class TexturesLoadData
    {
        public TexturesLoadData(Texture2D[] textures)
        {
            Textures = textures;
        }

        public Texture2D[] Textures { get; private set; }
    }
}
