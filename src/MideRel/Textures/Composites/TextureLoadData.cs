using UnityEngine;

namespace MideRel.Textures.Composites
{
    /// <summary>
    /// The outcome of one texture load: the texture (the fallback one when DidLoad is false).
    /// </summary>
    public class TextureLoadData
    {
        public TextureLoadData(bool didLoad, Texture2D texture)
        {
            DidLoad = didLoad;
            Texture = texture;
        }

        public bool DidLoad { get; private set; }
        public Texture2D Texture { get; private set; }
    }
}
