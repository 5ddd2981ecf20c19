/// <summary>
/// How the out-of-spins funnel started: a tap on the empty wheel or auto-spin running dry.
/// </summary>
public enum FunnelTrigger
{
    Click,
    AutoSpin,
}
