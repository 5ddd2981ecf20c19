using System;
using System.Collections;
using UnityEngine;

namespace PirateKings.Framework.Services
{
	/// <summary>
	/// Runs coroutines for classes that are not behaviours, plus delayed calls and a one-second tick.
	/// </summary>
	public interface ICoroutineService
	{
		/// <summary>
		/// Raised once a second of game time while anyone is subscribed.
		/// </summary>
		event Action EachSecond;

		Coroutine StartCoroutine(IEnumerator routine);

		void StopCoroutine(Coroutine routine);

		/// <summary>
		/// Calls action after the given seconds of game time; stopping the returned coroutine cancels it.
		/// </summary>
		Coroutine WaitFor(Action action, float seconds);
	}
}
