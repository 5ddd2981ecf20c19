using UnityEngine;
using System.Collections;

namespace PirateKings.Debug.AdminPanel.Common
{
	/// <summary>
	/// Hides an object for a set time, then shows it again.
	/// </summary>
	public class TemporarilyHide : MonoBehaviour
	{
		[SerializeField]
		private GameObject _objectToHide;
		[SerializeField]
		private float _defaultHideTime;
		[SerializeField]
		private MonoBehaviour _coroutineRunner;

		public void StartHiding()
		{
			if (_coroutineRunner == null)
			{
				// Falls back to this component to run the coroutine. If the runner is disabled or
				// destroyed before the delay ends, the object stays hidden.
				_coroutineRunner = this;
			}
			_coroutineRunner.StartCoroutine(TemporarilyHideCoroutine(_defaultHideTime));
		}

		IEnumerator TemporarilyHideCoroutine(float duration)
		{
			_objectToHide.SetActive(false);
			yield return new WaitForSeconds(duration);
			_objectToHide.SetActive(true);
		}
	}
}
