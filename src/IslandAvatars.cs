/*
 * Singleton holding inspector-assigned avatars for steal and attack; Init does nothing.
 */
using MideRel;

public class IslandAvatars : JellySingleton<IslandAvatars, IslandAvatars>
{
    public PlayerAvatar[] StealAvatars;
    public PlayerAvatar AttackAvatar;

    public override void Init() { }
}
