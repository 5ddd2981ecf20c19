using System;
using UnityEngine;

/// <summary>
/// Where one item of an island stands at one level: its local position on the island and its
/// horizontal scale (a negative scale mirrors the sprite).
/// </summary>
[Serializable]
public class IslandItemPosition
{
    public IslandItemType Type;
    public int Level;
    public float X;
    public float Y;
    public float Z;
    public float Scale = 1f;

    public Vector3 Position
    {
        get { return new Vector3(X, Y, Z); }
    }

    public override string ToString()
    {
        return string.Format("{0} level {1} at ({2}, {3}, {4}) scale {5}", Type, Level, X, Y, Z, Scale);
    }
}
