using System;

/// <summary>
/// The names of the islands in level order, read from the map bundle's JSON: Names[0] is island 1.
/// </summary>
[Serializable]
public class IslandNames
{
    public string[] Names = new string[0];
}
