/*
 * Which input sources are accepted; None is value 0, the default.
 */
namespace PirateKings.Input
{
    public enum InputMode
    {
        None,
        GuiOnly,
        UGuiOnly,
        GameWorldOnly,
        All
    }
}
