/*
 * Base for each popup step of the out-of-spins funnel. Execute bumps the shared funnel index,
 * retains the command and listens for the popup close click, which releases by default; subclasses
 * add their own listeners and undo them in DismissCommandElements. Release is deferred by a
 * coroutine, while Fail cleans up at once, unlocks the funnel's input lock and clears the dark
 * background.
 */
using System.Collections;
using MideRel.Utils;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using UnityEngine;
using PirateKings.Framework.Commands.IncentiveReward;

using strange.extensions.command.impl;
using PirateKings.Framework.Signals.Popups;
using PirateKings.Framework.Services;


public class OutOfSpinsFunnelPopupCommand : Command
{
	[Inject]
	public OutOfSpinsTriggerFunnelSignal OutOfSpinsTriggerFunnelSignal {get;set;}
	
	[Inject]
	public ICoroutineService CoroutineService {get;set;}
	
	[Inject]
	public PopupClosedSignal PopupClosedSignal {get;set;}
	
	[Inject]
	public ILegacyInputManager InputManager {get;set;}
	
	public OutOfSpinsFunnelPopupCommand()
	{
	}
	
	public override void Execute()
	{
		OutOfSpinsTriggerFunnelSignal.FunnelIndex ++;
		// Retained so the command outlives Execute and waits for popup events.
		Retain();
		
		SubscribeToPopupClosedClickedEvent();
	}
	
	private IEnumerator WaitOnRelease()
	{
		yield return new WaitForSeconds (0.2f);			
		DismissCommandElements();
		// Calls base.Release, not the override, which would only start this coroutine again.
		base.Release();
	}
	
	public virtual bool CheckPreconditions()
	{
		return true;
	}
	
	public virtual void OnPopupClosedClicked()
	{
		Release();
	}
	
	public override void Release()
	{
		CoroutineService.StartCoroutine(WaitOnRelease());
	}
	
	public override void Fail()
	{
		DismissCommandElements();

		// Same input unlock and background reset as OutofSpinsFunnelEndCommand.
		InputManager.UnlockInput(OutOfSpinsTriggerFunnelSignal.InputLock);
		JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None));
		
		base.Fail();
	}
	
	public virtual void DismissCommandElements()
	{
		UnsubscribeToPopupClosedClickedEvent();
	}
	
	private void SubscribeToPopupClosedClickedEvent()
	{
		MideRel.JellyServiceLocator.GameplayEventBus.PopupClosedClicked -= OnPopupClosedClicked;
		MideRel.JellyServiceLocator.GameplayEventBus.PopupClosedClicked += OnPopupClosedClicked;
	}
	
	private void UnsubscribeToPopupClosedClickedEvent()
	{
		MideRel.JellyServiceLocator.GameplayEventBus.PopupClosedClicked -= OnPopupClosedClicked;
	}
}
