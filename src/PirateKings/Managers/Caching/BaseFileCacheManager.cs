/*
 * Gives file cache managers two log helpers that go through Debugger at Log or Error level, with
 * the error helper adding the exception's text on a new line. It also lets them run coroutines
 * without being a MonoBehaviour, by handing each routine to JellyServiceLocator's coroutine
 * service.
 */
using System;
using System.Collections;
using MideRel;
using UnityEngine;

namespace PirateKings.Managers.Caching
{
    /// <summary>
    /// Shared logging and coroutine running of the file cache managers.
    /// </summary>
    public abstract class BaseFileCacheManager
    {
        protected void LogTrace(string message)
        {
            Debugger.Log(message, Debugger.LogLevelType.Log);
        }

        protected void LogException(string message, Exception exception)
        {
            Debugger.Log(message + "\n" + exception, Debugger.LogLevelType.Error);
        }

        protected Coroutine StartCoroutineInternal(IEnumerator routine)
        {
            return JellyServiceLocator.CoroutineService.StartCoroutine(routine);
        }
    }
}
