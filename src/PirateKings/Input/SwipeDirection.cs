/*
 * The four swipe directions carried by the OnSwipe events.
 */
namespace PirateKings.Input
{
    public enum SwipeDirection
    {
        Up,
        Down,
        Left,
        Right
    }
}
