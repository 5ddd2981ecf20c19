using System;

namespace PirateKings.Input {
    /// <summary>
    /// A <see cref="InputLockObject"/> object allows us to lock input in our application
    /// </summary>
    public class InputLockObject {
        /// <summary>
        /// Creates a <see cref="InputLockObject"/>
        /// </summary>
        /// <param name="inputLockRequest">Respective <see cref="InputLockRequest"/></param>
        public InputLockObject(InputLockRequest inputLockRequest) {
            InputLockRequest = inputLockRequest;
        }

        /// <summary>
        /// The object's <see cref="InputLockRequest"/>.
        /// </summary>
        public InputLockRequest InputLockRequest { get; private set; }

        public override string ToString() {
            return string.Format("[InputLockObject]\nInputLockRequest = {0}", InputLockRequest);
        }
    }

    /// <summary>
    /// Request for <see cref="InputLockObject"/> to lock the input.
    /// </summary>
    public class InputLockRequest {
        /// <summary>
        /// Creates an instance of a <see cref="InputLockRequest"/>.
        /// </summary>
        /// <param name="inputMode">The input mode to lock to</param>
        /// <param name="lockObjectName">The entity requesting the lock</param>
        /// <param name="lockObjectPurpose">The reason for the lock</param>
        /// <param name="lockAndroidBackButton">If true, android back button will be locked for the duration of the lock</param>
        public InputLockRequest(InputMode inputMode, string lockObjectName, string lockObjectPurpose, bool lockAndroidBackButton = false) {
            // Only a specific mode can be locked to, so All is rejected here rather than accepted
            // as a lock that restricts nothing.
            if (inputMode == InputMode.All) throw new InvalidOperationException("Cannot lock input to 'All'");

            InputMode = inputMode;
            LockObjectName = lockObjectName;
            LockObjectPurpose = lockObjectPurpose;
            // Locking to None always locks the back button too, whatever the caller passed, so the
            // back button cannot act while all input is blocked.
            LockAndroidBackButton = inputMode == InputMode.None || lockAndroidBackButton;
        }

        public InputMode InputMode { get; private set; }
        public string LockObjectName { get; private set; }
        public string LockObjectPurpose { get; private set; }
        public bool LockAndroidBackButton { get; private set; }

        

        public override string ToString() {
            // Each field is on its own line so that the text can be nested in InputLockObject's
            // output.
            return string.Format("[InputLockRequest]\nInputMode = {0}\nLockObjectName = {1}\nLockObjectPurpose = {2}", InputMode, LockObjectName, LockObjectPurpose);
        }
    }
}
