using UnityEngine;

namespace PirateKings.Inky
{
    /// <summary>
    /// Controls the visibility of a set of object via a joystick representing an enum of an axis, 
    /// The system uses the joystick localPosition along this axis to decide which object is visible at any given time. 
    /// This allows for control using the joystick component while only 1 object is visible at a time
    /// </summary>
    [ExecuteInEditMode]
    public class ObjectVisibilitySwitcher : MonoBehaviour
    {
        [SerializeField] private Axis _axis;
        [SerializeField] private Transform _joystick;
        /// <summary>
        /// Only one of these objects is active at a time, picked by the whole part of the index.
        /// </summary>
        [SerializeField] private GameObject[] _availableObjects;

        /// <summary>
        /// Public so an animation or another script can drive the index when no joystick is
        /// assigned.
        /// </summary>
        [SerializeField] public float _currentIndex;

        [SerializeField] private float _joystickFactor = 1;

        private float _lastIndex = float.NaN;

        public enum Axis
        {
            X,
            Y,
            Z
        }

        /// <summary>
        /// Reads the joystick position along the chosen axis and also snaps the other two axes back
        /// to zero, keeping the joystick on a single line.
        /// </summary>
        private float GetJoystickInput()
        {
            float val;
            switch (_axis)
            {
                case Axis.X:
                    Vector3 localPosX = _joystick.localPosition;
                    val = localPosX.x;
                    localPosX.y = 0;
                    localPosX.z = 0;
                    _joystick.localPosition = localPosX;
                    break;
                case Axis.Y:
                    Vector3 localPosY = _joystick.localPosition;
                    val = localPosY.y;
                    localPosY.x = 0;
                    localPosY.z = 0;
                    _joystick.localPosition = localPosY;
                    break;
                case Axis.Z:
                    Vector3 localPosZ = _joystick.localPosition;
                    val = localPosZ.z;
                    localPosZ.x = 0;
                    localPosZ.y = 0;
                    _joystick.localPosition = localPosZ;
                    break;
                default:
                    val = 0;
                    break;
            }

            // Example: a local x of 2.5 with a factor of 2 gives an index of 5.
            return val * _joystickFactor;
        }

        protected void Update()
        {
            if (_joystick != null)
            {
                _currentIndex = GetJoystickInput();
            }

            // Skips the SetActive calls on frames where the index did not change.
            if (_lastIndex == _currentIndex)
            {
                return;
            }

            // The remainder keeps the index inside the array length, so 5.7 with 4 objects gives
            // 1.7, then 1. A negative index keeps its sign under % and matches no object, which
            // hides them all.
            float clampedIndex = Mathf.Floor(_currentIndex % _availableObjects.Length);
            for (int i = 0; i < _availableObjects.Length; i++)
            {
                var value = i == clampedIndex;
                _availableObjects[i].SetActive(value);
            }

            _lastIndex = _currentIndex;
        }
    }
}
