using System;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using MideRel.Utils;
using PirateKingsConfigurationEditor;
using UnityEngine;


namespace PirateKings.Input
{
    /// <summary>
    /// Routes mouse and touch input to tk2d interface objects and world objects through
    /// SendMessage, and keeps a stack of input locks. The newest lock decides the input mode and
    /// the Android back button state.
    /// </summary>
    public class LegacyInputManager : IDisposable, ILegacyInputManager
    {

        /// <summary>
        /// Ordered oldest to newest; the last entry is the lock in force.
        /// </summary>
        private readonly List<InputLockObject> _lockingQueue = new List<InputLockObject>();

        private Vector3 _click;
        private float _clickTime;
        private GameObject _clickedObject;

        private bool _inputEnabled = true;

        private bool _guiInputEnabled = true;

        private GameObject[] _modalObjects;
        private bool _multiClick;
        private bool _timeSpeedEnabled;

        private bool _worldInputEnabled = true;

        /// <summary>
        /// The handlers are removed before they are added, so a second construction does not
        /// subscribe OnUpdate twice on the shared helper object.
        /// </summary>
        public LegacyInputManager()
        {
            JBMonoHelper.HelperGameObject.OnUpdateFrame -= OnUpdate;
            JBMonoHelper.HelperGameObject.OnUpdateFrame += OnUpdate;

            JBMonoHelper.HelperGameObject.Destroyed -= DestroyManager;
            JBMonoHelper.HelperGameObject.Destroyed += DestroyManager;

            // Enabled only gates the per-frame update; the lock stack and modal state keep
            // changing while it is false.
            this.Enabled = true;
        }

        #region Injects
        [Inject]
        public AndroidInputManager AndroidInput { get; set; }

        [Inject]
        public PirateKingsClientInputManagerConfiguration Config { get; set; }

        [Inject]
        public UGUIInputManager UguiInputManager { get; set; }
        #endregion

        #region Interface Implementations

        public bool Enabled { get; set; }

        public event Action<SwipeDirection, float, float> OnSwipe;

        public event Action<InputMode> OnInputChange;

        public event Action<bool> OnModalChange;

        public InputMode CurrentInputMode { get; private set; }

        public void PrintInputLock()
        {
            if (_lockingQueue.IsNullOrEmpty())
            {
                Debugger.Log("NO INPUT LOCK", Debugger.LogLevelType.Warn);
                return;
            }
            foreach (var lockObject in _lockingQueue) Debugger.Log(lockObject.ToString(), Debugger.LogLevelType.Warn);
        }

        /// <summary>
        /// A request that is already on the stack returns its existing lock object and changes
        /// nothing, so one UnlockInput is enough to release it.
        /// </summary>
        public InputLockObject LockInput(InputLockRequest inputLockRequest)
        {
            foreach (var lockObject in _lockingQueue)
            {
                if (ReferenceEquals(lockObject.InputLockRequest, inputLockRequest)) //do not lock twice same lock request
                    return lockObject;
            }

            var inputLockObject = new InputLockObject(inputLockRequest);
            _lockingQueue.Add(inputLockObject);

            //change mode as requested
            SetInputMode(inputLockObject.InputLockRequest.InputMode);

            // The back button always follows the newest lock, so taking a lock can enable the
            // button again even when an older lock had disabled it.
            if (inputLockRequest.LockAndroidBackButton)
                AndroidInput.Disable();
            else
                AndroidInput.Enable();

            return inputLockObject;
        }

        /// <summary>
        /// Locks can be released in any order. The mode is always taken from whatever lock is then
        /// newest, so releasing a middle lock leaves the top lock in force.
        /// </summary>
        public void UnlockInput(InputLockObject inputLockObject)
        {
            // Null is ignored, and so is an object that is not on the stack, apart from the mode
            // being applied again.
            if (inputLockObject == null) return;

            _lockingQueue.Remove(inputLockObject);


            // An empty stack means the default state: every kind of input is on and the back
            // button is enabled.
            if (_lockingQueue.Count == 0)
            {
                //default - no lock requests
                SetInputMode(InputMode.All);
                AndroidInput.Enable();
                return;
            }

            //change mode as the last requested before this one, this allows to nest input lock requests
            //and what is more, by implementing the behaviour this way, we don't depend on removing the lock which behaviour had priority
            var lastLock = _lockingQueue.GetLast().InputLockRequest;
            SetInputMode(lastLock.InputMode);

            if (lastLock.LockAndroidBackButton)
                AndroidInput.Disable();
            else
                AndroidInput.Enable();
        }

        /// <summary>
        /// The uGUI manager is updated before the local flags and before OnInputChange is raised,
        /// so listeners see both managers already switched.
        /// </summary>
        private void SetInputMode(InputMode toSet)
        {
            UguiInputManager.SetInputMode(toSet);

            CurrentInputMode = toSet;

            switch (toSet)
            {
                case InputMode.None:
                // UGuiOnly turns off all input in this manager; only the uGUI event system stays
                // active.
                case InputMode.UGuiOnly:
                    _inputEnabled = false;
                    _guiInputEnabled = false;
                    _worldInputEnabled = false;
                    break;
                case InputMode.GuiOnly:
                    _inputEnabled = true;
                    _guiInputEnabled = true;
                    _worldInputEnabled = false;
                    break;
                case InputMode.GameWorldOnly:
                    _inputEnabled = true;
                    _guiInputEnabled = false;
                    _worldInputEnabled = true;
                    break;
                case InputMode.All:
                    _inputEnabled = true;
                    _guiInputEnabled = true;
                    _worldInputEnabled = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("toSet");
            }

            var e = OnInputChange;
            if (e != null) e(toSet);
        }


        /// <summary>
        /// Expands each root into every descendant that has a BoxCollider, inactive ones included,
        /// because only objects hit by the raycast can match the modal list.
        /// </summary>
        public void SetRecursiveModal(params GameObject[] modal)
        {
            UguiInputManager.SetRecursiveModal(modal);

            // With null or no roots the modal state stays as it was; only ClearModal removes it.
            if (modal == null || modal.Length == 0) return;

            var gameObjectsWithCollider = new List<GameObject>();
            foreach (var gameObject in modal)
            {
                var r = gameObject.GetComponentsInChildren<BoxCollider>(true);
                foreach (var boxCollider in r) gameObjectsWithCollider.Add(boxCollider.gameObject);
            }

            SetModal(gameObjectsWithCollider.ToArray());
        }

        public void SetModal(params GameObject[] modal)
        {
            UguiInputManager.SetModal(modal);

            if (modal == null || modal.Length == 0) return;

            // Passing the same array again turns on multi-click, so the next complete tap on a
            // modal object clears the modal state.
            if (_modalObjects == modal) _multiClick = true;
            else
            {
                _multiClick = false;
                _modalObjects = modal;
            }

            var e = OnModalChange;
            if (e != null) e(true);
        }

        public void AddToModal(GameObject newObject)
        {
            UguiInputManager.AddToModal(newObject);

            // A null object changes nothing here, and OnModalChange is not raised.
            if (newObject == null) return;

            // Adding an object that is already modal turns on multi-click and leaves the array as
            // it is. This also happens when no modal is set, because IsModalObject then returns
            // true.
            _multiClick = IsModalObject(newObject);

            if (!_multiClick)
            {
                // This expects a modal array to be set already; with _modalObjects null, reading
                // Length throws.
                var newArray = new GameObject[_modalObjects.Length + 1];

                //copy old array
                _modalObjects.CopyTo(newArray, 0);

                //add new element
                newArray[newArray.Length - 1] = newObject;

                //assign new array
                _modalObjects = newArray;
            }

            var e = OnModalChange;
            if (e != null) e(true);
        }

        public void ClearModal()
        {
            UguiInputManager.ClearModal();

            _modalObjects = null;

            var e = OnModalChange;
            if (e != null) e(false);
        }

        #endregion


        /// <summary>
        /// A press sends OnTouch to the object it hits. A release over that same object sends
        /// OnRelease; a fast, long release with no modal becomes a swipe.
        /// </summary>
        private void OnUpdate()
        {
            if (!this.Enabled)
                return;

            if (_timeSpeedEnabled)
                if (UnityEngine.Input.GetMouseButtonDown(0)) Time.timeScale = 1.5f;
                else if (UnityEngine.Input.GetMouseButtonUp(0)) Time.timeScale = 1;

            var client = JellyServiceLocator.CkmClient;

            // While a screen transition or web service call is in progress, presses and releases
            // are dropped entirely, and no swipe is detected.
            if (!_inputEnabled || JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning || client.IsCallingWebService)
                return;


            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                GameObject clicked = null;
                // The tk2d interface camera is tried first, so the interface gets priority. The
                // world camera is only tried when the interface ray hit nothing.
                if (_guiInputEnabled)
                {
                    clicked = MouseHelper.GetMouseRaycastHitGameObject(tk2dCamera.Instance.GetComponent<Camera>(), (int) Config.TouchLayers);
                    if (clicked != null && IsModalObject(clicked))
                    {
                        _clickedObject = clicked;
                        clicked.SendMessage("OnTouch", SendMessageOptions.DontRequireReceiver);
                    }
                }
                if (_worldInputEnabled && clicked == null)
                {
                    clicked = MouseHelper.GetMouseRaycastHitGameObject(Camera.main, (int) Config.TouchLayers);
                    if (clicked != null && IsModalObject(clicked))
                    {
                        _clickedObject = clicked;
                        clicked.SendMessage("OnTouch", SendMessageOptions.DontRequireReceiver);
                    }
                }
                _clickTime = Time.time;
                _click = UnityEngine.Input.mousePosition;
            }
            else if (UnityEngine.Input.GetMouseButtonUp(0))
            {
                var object_released = false;
                if (_clickedObject != null)
                {
                    // The release ray uses every layer (-1), while the press ray used the
                    // configured touch layers.
                    var clicked = MouseHelper.GetMouseRaycastHitGameObject(tk2dCamera.Instance.GetComponent<Camera>(), -1);
                    if (clicked != null && _clickedObject == clicked)
                    {
                        if (_multiClick) ClearModal();

                        object_released = true;
                        clicked.SendMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        clicked = MouseHelper.GetMouseRaycastHitGameObject(Camera.main, -1);
                        if (clicked != null && _clickedObject == clicked)
                        {
                            if (_multiClick) ClearModal();

                            object_released = true;
                            clicked.SendMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
                // Swipes are detected only when no object took the release, no modal is set, and
                // the press lasted at most SwipeMaxTime.
                if (_inputEnabled && _worldInputEnabled && !object_released && _modalObjects == null && Time.time - _clickTime <= Config.SwipeMaxTime)
                {
                    var dist = UnityEngine.Input.mousePosition - _click;
                    // This return skips the reset below, so _clickedObject keeps its value until
                    // the next release.
                    if (dist.magnitude < Config.MinSwipeMagnitude) return;

                    // The start point is given as a fraction of the screen. For example, a press
                    // at (540, 960) on a 1080 by 1920 screen gives 0.5, 0.5.
                    var xPercent = _click.x / Screen.width;
                    var yPercent = _click.y / Screen.height;

                    dist.Normalize();

                    // The vertical test runs first. With SwipeMinDotProduct 0.7, a straight swipe
                    // at 45 degrees gives about 0.707 and counts as Up.
                    var dot = Vector3.Dot(Vector3.up, dist);
                    if (dot >= Config.SwipeMinDotProduct)
                    {
                        RaiseSwipeEvent(SwipeDirection.Up, xPercent, yPercent);
                    }
                    else if (dot <= -Config.SwipeMinDotProduct)
                    {
                        RaiseSwipeEvent(SwipeDirection.Down, xPercent, yPercent);
                    }
                    else
                    {
                        dot = Vector3.Dot(Vector3.right, dist);
                        if (dot >= Config.SwipeMinDotProduct)
                        {
                            RaiseSwipeEvent(SwipeDirection.Right, xPercent, yPercent);
                        }
                        else if (dot <= -Config.SwipeMinDotProduct) RaiseSwipeEvent(SwipeDirection.Left, xPercent, yPercent);
                    }
                }
                _clickedObject = null;
            }
        }

        private bool IsModalObject(GameObject toCheck)
        {
            // With no modal set, every object counts as modal.
            if (_modalObjects == null) return true;

            foreach (var gameObject in _modalObjects)
            {
                if (gameObject == toCheck) return true;
            }

            return false;
        }

        private void RaiseSwipeEvent(SwipeDirection direction, float xPercent, float yPercent)
        {
            var e = OnSwipe;
            if (e != null) e(direction, xPercent, yPercent);
        }

        /// <summary>
        /// The events are cleared as well, so external subscribers are released when the helper
        /// object is destroyed.
        /// </summary>
        private void DestroyManager()
        {
            JBMonoHelper.HelperGameObject.OnUpdateFrame -= OnUpdate;
            JBMonoHelper.HelperGameObject.Destroyed -= DestroyManager;

            OnModalChange = null;
            OnSwipe = null;
            OnInputChange = null;
        }

        public void Dispose()
        {
            DestroyManager();
        }
    }
}
