/*
 * Creates and starts the game indicators context when Unity wakes the view, then sets the
 * indicators animator's IsVisible parameter to true.
 */
using PirateKings.Framework;
using strange.extensions.context.impl;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Contexts.Views
{
	public class GameIndicatorsContextView : ContextView
	{
		[SerializeField] public Animator _indicatorsViewAnimator;
	
		private void Awake()
		{
			context = new GameIndicatorsContext(this);
			context.Start();
			
			_indicatorsViewAnimator.SetBool("IsVisible", true);
		}
	}
}
