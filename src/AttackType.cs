/// <summary>
/// How an attack reported in the news was started.
/// </summary>
public enum AttackType
{
    Random,
    Friend,
    Revenge,
}
