/// <summary>
/// The physics layers the game's raycasts test.
/// </summary>
public static class PhysicsLayers
{
    public const int Island = 8;
}
