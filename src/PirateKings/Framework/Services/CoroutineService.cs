using System;
using System.Collections;
using MideRel.Utils.JBMonoHelper;
using UnityEngine;

namespace PirateKings.Framework.Services
{
	/// <summary>
	/// ICoroutineService on the hidden runner object (HelperGameObject), so its coroutines outlive
	/// scene loads.
	/// </summary>
	public class CoroutineService : ICoroutineService
	{
		private Action _eachSecond;
		private Coroutine _ticker;

		public event Action EachSecond
		{
			add
			{
				_eachSecond += value;
				if (_ticker == null)
				{
					_ticker = StartCoroutine(Tick());
				}
			}
			remove
			{
				_eachSecond -= value;
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return HelperGameObject.StartCoroutine(routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			HelperGameObject.StopCoroutine(routine);
		}

		public Coroutine WaitFor(Action action, float seconds)
		{
			return StartCoroutine(WaitForRoutine(action, seconds));
		}

		private static IEnumerator WaitForRoutine(Action action, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			if (action != null)
			{
				action();
			}
		}

		/// <summary>
		/// Ticks while there are subscribers, then ends; the next subscription starts a new one.
		/// </summary>
		private IEnumerator Tick()
		{
			while (_eachSecond != null)
			{
				yield return new WaitForSeconds(1f);
				var handler = _eachSecond;
				if (handler != null)
				{
					handler();
				}
			}
			_ticker = null;
		}
	}
}
