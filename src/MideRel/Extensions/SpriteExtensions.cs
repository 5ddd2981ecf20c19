using UnityEngine;

namespace MideRel.Extensions
{
    /// <summary>
    /// Helpers on sprites.
    /// </summary>
    public static class SpriteExtensions
    {
        /// <summary>
        /// The sprite's pivot as a fraction of its rectangle, as RectTransform.pivot takes it.
        /// </summary>
        public static Vector2 NormalizedPivot(this Sprite sprite)
        {
            return new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);
        }
    }
}
