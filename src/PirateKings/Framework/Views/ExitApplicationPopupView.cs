/*
 * An exit confirmation popup with play, exit and close buttons. Play and exit raise their own
 * events, while close uses the base CloseClicked. PopupShow fires when the Animator's fade-in
 * state exits, a hook set up in Start.
 */
using MideRel.Extensions;
using PirateKings.Game.AnimationBehaviours;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace PirateKings.Framework.Views
{
	[RequireComponent(typeof(Animator))]
	public class ExitApplicationPopupView : BasePopupView
	{
		private Animator _animator;
		
		public event System.Action PlayClick;
		public event System.Action ExitClick;
		
		protected override void Start()
		{
			base.Start();
			_animator = GetComponent<Animator>();
			// RequireComponent guarantees the Animator, but its controller must also contain a
			// PopupFadeInBehaviour for the listener to be attached.
			var animationBehaviours =
				_animator.GetBehaviour<PopupFadeInBehaviour>();
			
			animationBehaviours.FadeInStateExit.AddListener(OnDialogFadeInEnded);
		}

		private void OnDialogFadeInEnded()
		{
			ReportPopupShown();
		}

		public void OnPlayClick()
		{
			PlayClick.SafeInvoke();
		}
		
		public void OnExitClick()
		{
			ExitClick.SafeInvoke();
		}
		
		public void OnCloseClick()
		{
			ReportCloseClicked();
		}
	}
}
