/*
 * An island's five items and its level, with several views over them: an indexer by
 * IslandItemType, an enumerator over the five items in a fixed order, two damage checks, an
 * equality-style comparison and a level sum. The JSON-ignored properties are computed and never
 * stored. IsDamaged, the damage scan, CompareTo and GetItemBalance read the items and can throw
 * when one is null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerIsland : IComparable<PlayerIsland>
{
    public IslandItem Animal;
    public IslandItem Artifact;
    public IslandItem Building;
    public IslandItem Nature;
    public IslandItem Ship;
    public int Level;

    public PlayerIsland()
    {
    }

    public PlayerIsland(IslandItem animal, IslandItem artifact, IslandItem building, IslandItem nature, IslandItem ship, int level)
    {
        Animal = animal;
        Artifact = artifact;
        Building = building;
        Nature = nature;
        Ship = ship;
        Level = level;
    }

    /// <summary>
    /// True when any item's flag is set, whatever its level, whereas DamagedItemExists also needs a
    /// level above 0; a level-0 damaged ship makes this true but DamagedItemExists false.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public bool     IsDamaged
    {
        get { return (Animal.IsDamaged || Artifact.IsDamaged || Building.IsDamaged || Nature.IsDamaged || Ship.IsDamaged); }
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool DamagedItemExists
    {
        get { return IsOneOfTheItemsDamaged(); }
    }

    private bool IsOneOfTheItemsDamaged()
    {
        var isOneOfTheItemsDamaged = false;
        // foreach works through the public GetEnumerator method by pattern; the class implements
        // no IEnumerable interface.
        foreach (IslandItem item in this)
        {
            if (item.Level > 0 && item.IsDamaged)
            {
                isOneOfTheItemsDamaged = true;
                break;
            }
        }

        return isOneOfTheItemsDamaged;
    }

    /// <summary>
    /// Only answers equal (0) or not equal (-1), and a null other counts as not equal.
    /// </summary>
    public int      CompareTo(PlayerIsland other)
    {
        if (other == null)
        {
            return -1;
        }

        // Walks IslandItemType values 0 to 4 through the indexer, so those values must be exactly
        // the five cases it handles or it throws ArgumentOutOfRangeException. Island Level is not
        // compared, so equal items with different levels still give 0.
        for (int i = 0; i < 5; i++)
        {
            var type = (IslandItemType)i;
            IslandItem item = this[type];
            IslandItem otherItem = other[type];
            int compare = item.CompareTo(otherItem);
            if (compare != 0)
            {
                return -1;
            }
        }

        return 0;
    }

    public override string ToString()
    {
        return string.Format("Island level: {0} Animal:[{1}] Artifact:[{2}] Building:[{3}] Nature:[{4}] Ship:[{5}]", this.Level, this.Animal, this.Artifact, this.Building, this.Nature, this.Ship);
    }
    
    /// <summary>
    /// Maps each IslandItemType to its field; any other value throws ArgumentOutOfRangeException on
    /// both get and set.
    /// </summary>
    public IslandItem this[IslandItemType type]
    {
        get
        {
            switch (type)
            {
                case IslandItemType.Artifacts:
                    return this.Artifact;
                case IslandItemType.Nature:
                    return this.Nature;
                case IslandItemType.Ships:
                    return this.Ship;
                case IslandItemType.Building:
                    return this.Building;
                case IslandItemType.Animals:
                    return this.Animal;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }
        set
        {
            switch (type)
            {
                case IslandItemType.Artifacts:
                    this.Artifact = value;
                    break;
                case IslandItemType.Nature:
                    this.Nature = value;
                    break;
                case IslandItemType.Ships:
                    this.Ship = value;
                    break;
                case IslandItemType.Building:
                    this.Building = value;
                    break;
                case IslandItemType.Animals:
                    this.Animal = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }
    }

    /// <summary>
    /// Yields the five fields in declaration order, nulls included.
    /// </summary>
    public IEnumerator<IslandItem>  GetEnumerator()
    {
        yield return Animal;
        yield return Artifact;
        yield return Building;
        yield return Nature;
        yield return Ship;
    }

    /// <summary>
    /// Sums the five item levels and ignores both Level and damage; levels 1, 2, 0, 3 and 1 give 7.
    /// </summary>
    public int  GetItemBalance()
    {
        var rank = (Animal.Level +
                Artifact.Level +
                Building.Level +
                Nature.Level +
                Ship.Level);
        return rank;
    }
}
