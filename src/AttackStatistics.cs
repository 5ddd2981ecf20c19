/// <summary>
/// Counts attack outcomes in three integers: blocked, damaged and destroyed; Statistics holds two
/// of these.
/// </summary>
public class AttackStatistics
{
    public int Blocked;

    public int Damaged;

    public int Destroyed;
}
