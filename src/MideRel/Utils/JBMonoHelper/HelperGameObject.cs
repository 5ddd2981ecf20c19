// Callers write both JBMonoHelper.HelperGameObject (with only MideRel.Utils imported) and
// HelperGameObject under "using MideRel.Utils.JBMonoHelper"; this alias makes the first form
// resolve to the namespace below in every file.
global using JBMonoHelper = MideRel.Utils.JBMonoHelper;

using System;
using System.Collections;
using UnityEngine;

namespace MideRel.Utils.JBMonoHelper
{
    /// <summary>
    /// A hidden runner object that survives scene loads, made on first use. Plain classes use it
    /// to run coroutines and to hear the frame update, application pause and its destruction.
    /// </summary>
    public class HelperGameObject : MonoBehaviour
    {
        private static HelperGameObject _instance;

        private static Action _onUpdateFrame;

        // A listener to the frame update makes the runner exist, so the update reaches it (also after the runner was destroyed).
        public static event Action OnUpdateFrame
        {
            add
            {
                Instance.enabled = true;
                _onUpdateFrame += value;
            }
            remove { _onUpdateFrame -= value; }
        }
        public static event Action<bool> ApplicationPause;
        public static event Action Destroyed;

        private static HelperGameObject Instance
        {
            get
            {
                if (_instance == null)
                {
                    var runner = new GameObject();
                    runner.name = "JBMonoHelper";
                    DontDestroyOnLoad(runner);
                    _instance = runner.AddComponent<HelperGameObject>();
                }
                return _instance;
            }
        }

        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            return ((MonoBehaviour)Instance).StartCoroutine(routine);
        }

        public static new void StopCoroutine(Coroutine routine)
        {
            if (routine != null && _instance != null)
            {
                ((MonoBehaviour)_instance).StopCoroutine(routine);
            }
        }

        protected void Update()
        {
            var handler = _onUpdateFrame;
            if (handler != null)
            {
                handler();
            }
        }

        protected void OnApplicationPause(bool paused)
        {
            var handler = ApplicationPause;
            if (handler != null)
            {
                handler(paused);
            }
        }

        protected void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
            var handler = Destroyed;
            if (handler != null)
            {
                handler();
            }
            // The runner lives as long as the game: once it is gone its listeners are too, so a runner
            // made later (a new game in the same process) does not call the old game's objects.
            if (_instance == null)
            {
                _onUpdateFrame = null;
                ApplicationPause = null;
                Destroyed = null;
            }
        }
    }
}
