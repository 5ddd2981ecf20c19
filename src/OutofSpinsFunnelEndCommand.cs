/*
 * Last step of the out-of-spins funnel, finishing synchronously without Retain: it releases the
 * input lock held on the funnel signal, resets the dark background to none and turns the Android
 * exit popup back on.
 */
using MideRel.Utils;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using UnityEngine;
using PirateKings.Framework.Commands.IncentiveReward;

using strange.extensions.command.impl;


public class OutofSpinsFunnelEndCommand : Command
{
	[Inject]
	public OutOfSpinsTriggerFunnelSignal outOfSpinsTriggerFunnelSignal {get;set;}
	
	[Inject]
	public ILegacyInputManager InputManager {get;set;}
	
	public OutofSpinsFunnelEndCommand()
	{
	}
	
	public override void Execute()
	{		
		InputManager.UnlockInput(outOfSpinsTriggerFunnelSignal.InputLock);
		JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None));
		
		MideRel.JellyServiceLocator.AndroidInput.IsExitPopupEnbaled = true;
	}
}
