/*
 * String constants naming main-camera transitions between the wheel, slot machine, islands, steal
 * point and attack view, plus the chest and paytable zooms.
 */
namespace PirateKings.Game.Camera
{
    public static class MainCameraTransitionTriggers
    {
        public const string WHEEL_TO_SLOT = "WheelToSlot";
        public const string WHEEL_TO_MY_ISLAND = "WheelToMyIsland";
        public const string MY_ISLAND_TO_SLOT = "MyIslandToSlot";
        /// <summary>
        /// The value differs from the constant's name, so callers get "WheelToIslandsPoint" and not
        /// a string built from the name.
        /// </summary>
        public const string WHEEL_TO_STEAL_POINT = "WheelToIslandsPoint";
        public const string STEAL_POINT_TO_WHEEL = "PointToWheel";
        public const string WHEEL_TO_ATTACK = "WheelToAttack";
        /// <summary>
        /// The value keeps its space and parenthesised suffix, so it is a separate string from
        /// WHEEL_TO_ATTACK.
        /// </summary>
        public const string ATTACK_TO_WHEEL = "WheelToAttack (Return)";
        public const string SLOT_RESULT_ANIMATION = "Slot Machine Result";
        public const string ZOOM_ON_CHEST_ANIMATION = "Zoom On Chest";
        public const string ZOOM_ON_CHEST_ANIMATION_RETURN = "Zoom On Chest (return)";
        /// <summary>
        /// This is a composite format string and can't be used as a name until the placeholder is
        /// filled: string.Format(SPOT_TO_ISLAND, 2) gives "PointToIsland2".
        /// </summary>
        public const string SPOT_TO_ISLAND = "PointToIsland{0}";
        public const string MY_ISLAND_TO_WHEEL = "MyIslandToWheel";
        public const string SLOT_TO_WHEEL = "SlotToWheel";
        public const string ZOOM_IN_PAYTABLE = "Zoom In Paytable";
        public const string ZOOM_OUT_PAYTABLE = "Zoom Out Paytable";
    }
}
