/*
 * Maps flag and avatar indices to cells of a texture atlas 4 cells wide and 5 high, and remaps a
 * mesh's UVs onto one cell. Initialize fills two dictionaries with one UV rectangle per index, and
 * GetFlagRect and GetAvatarRect read them, so Initialize must run before either getter. SetUV
 * scales and offsets a mesh's starting UVs into such a rectangle.
 */
using UnityEngine;
using System.Collections.Generic;
using MideRel.Textures;

public class AtlasManager : JellySingleton<AtlasManager, AtlasManager>
{
    public const int FLAG_AMOUNT = 20;
    private const int FLAG_COLUMNS = 4;
    private const int FLAG_ROWS = 5;

    public const int AVATAR_AMOUNT = 18;
    private const int AVATAR_COLUMNS = 4;
    private const int AVATAR_ROWS = 5;

    private readonly Vector2 _flagTiling = new Vector2(0.25f, 0.2f);
    private readonly Vector2 _avatarTiling = new Vector2(0.25f, 0.2f);

    private readonly Dictionary<byte, Rect> _avatarRects = new Dictionary<byte, Rect>();
    private readonly Dictionary<byte, Rect> _flagRects = new Dictionary<byte, Rect>();

    public void Initialize()
    {
        for (byte i = 0; i < FLAG_AMOUNT; i++)
        {
            _flagRects[i] = CalculateFlagAtlasRect(i, FLAG_COLUMNS, _flagTiling);
        }

        for (byte i = 0; i < AVATAR_AMOUNT; i++)
        {
            _avatarRects[i] = CalculateAtlasRect(i, AVATAR_COLUMNS, _avatarTiling);
        }
    }

    public Rect GetAvatarRect(byte avatarIndex)
    {
        // Indices past the last avatar are clamped to the last one, index 17, rather than failing
        // the lookup.
        if (avatarIndex >= AVATAR_AMOUNT)
        {
            return _avatarRects[AVATAR_AMOUNT - 1];
        }

        return _avatarRects[avatarIndex];
    }

    public Rect GetFlagRect(byte flagIndex)
    {
        if (flagIndex >= FLAG_AMOUNT)
        {
            return _flagRects[FLAG_AMOUNT - 1];
        }

        return _flagRects[flagIndex];
    }

    /// <summary>
    /// Items fill rows left to right from the origin. For index 5 the offset is 6, the row is 1 and
    /// the column is 2, which gives x 0.25 and y 0.2. When the offset is a multiple of columns, as
    /// for index 3, the decrement keeps that item on the row of the items before it.
    /// </summary>
    private Rect CalculateAtlasRect(byte itemIndex, int columns, Vector2 tiling)
    {
        var itemIndexOffset = itemIndex + 1;
        var row = itemIndexOffset / columns;
        var column = itemIndexOffset % columns;

        if (column == 0)
        {
            row -= 1;
        }

        var x = tiling.x * (column - 1);
        var y = tiling.y * row;

        return new Rect(x, y, tiling.x, tiling.y);
    }

    private Rect CalculateFlagAtlasRect(byte itemIndex, int columns, Vector2 tiling)
    {
        var rect = CalculateAtlasRect(itemIndex, columns, tiling);

        // Each edge moves 0.0035 inward, so a flag maps onto 0.243 by 0.193 of its cell instead of
        // the full 0.25 by 0.2.
        rect.xMax -= 0.0035f;
        rect.yMax -= 0.0035f;
        rect.xMin += 0.0035f;
        rect.yMin += 0.0035f;

        return rect;
    }

    public void SetUV(GameObject gameObject, Rect uvRect, Mesh mesh)
    {
        Vector2[] originalUV = null;

        var helper = gameObject.GetComponent<JBTextureAtlasMonoHelper>();

        if (helper == null)
        {
            var monoHelper = gameObject.gameObject.AddComponent<JBTextureAtlasMonoHelper>();

            monoHelper.SetUV();
            originalUV = mesh.uv;
        }
        else
        {
            originalUV = helper.OriginalUV;
        }

        var newUV = new Vector2[originalUV.Length];
        
        for (var i = 0; i < newUV.Length; i++)
        {
            var oldUV = originalUV[i];

            // Each coordinate is scaled to the rect size and then shifted. With rect (0.25, 0.2,
            // 0.25, 0.2), the UV (1, 1) becomes (0.5, 0.4).
            newUV[i] = new Vector2(oldUV.x * uvRect.width + uvRect.x, 
                                   oldUV.y * uvRect.height + uvRect.y);
        }

        mesh.uv = newUV;
    }

    public override void Init()
    {
    }
}
