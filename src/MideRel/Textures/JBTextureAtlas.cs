using System;
using MideRel.Textures.Composites;
using UnityEngine;

namespace MideRel.Textures
{
    /// <summary>
    /// Packs textures into one atlas as a grid of equal cells; keys[i] names the cell of
    /// textures[i]. The engine keeps no pixels, so only sizes and UV rects are computed.
    /// </summary>
    public class JBTextureAtlas : AtlasPair
    {
        private const int MIN_CELL_SIZE = 2;
        private const string DEFAULT_SHADER = "Unlit/Texture";

        public JBTextureAtlas(string[] keys, Texture2D[] textures, Shader shader)
        {
            var count = textures == null ? 0 : textures.Length;
            var columns = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(count)));
            var rows = Math.Max(1, (int)Math.Ceiling(count / (float)columns));
            var cellSize = MIN_CELL_SIZE;
            for (var i = 0; i < count; i++)
            {
                if (textures[i] != null)
                {
                    cellSize = Math.Max(cellSize, Math.Max(textures[i].width, textures[i].height));
                }
            }

            Texture = new Texture2D(columns * cellSize, rows * cellSize) { name = "JBTextureAtlas" };
            Material = new Material(shader != null ? shader : Shader.Find(DEFAULT_SHADER)) { mainTexture = Texture };

            var cellWidth = 1f / columns;
            var cellHeight = 1f / rows;
            var keyCount = keys == null ? 0 : Math.Min(keys.Length, count);
            for (var i = 0; i < keyCount; i++)
            {
                // Filled from the top-left cell, as UV y grows upwards.
                var column = i % columns;
                var row = i / columns;
                AddRect(keys[i], new Rect(column * cellWidth, 1f - (row + 1) * cellHeight, cellWidth, cellHeight));
            }
        }
    }
}
