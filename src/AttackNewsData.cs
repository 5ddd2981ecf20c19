/*
 * Holds the attacked item, the result and the attack type of one attack news entry, and ToString
 * prints all three.
 */
using System;

public class AttackNewsData
{
    public IslandItemType AttackedItem;
    public AttackResult Result;
    public AttackType Type;

    public override string ToString()
    {
        return "Attacked item: " + AttackedItem + ", Result is: " + Result + ", attack type: " + Type;
    }
}
