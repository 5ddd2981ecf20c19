namespace PirateKings.Assets.Scripts.Game.AnimationBehaviours.Powerups
{
    /// <summary>
    /// States of the power-up bottle's flight: Prep before it leaves the store icon, GoToWheel when it
    /// reaches the wheel.
    /// </summary>
    public enum PowerupBottleAnimationState
    {
        Prep,
        GoToWheel,
    }
}
