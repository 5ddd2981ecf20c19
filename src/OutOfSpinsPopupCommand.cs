/*
 * Out-of-spins funnel step that shows the out-of-spins popup and starts the spin bar's
 * no-more-spins effect. It listens for in-app purchase completion until DismissCommandElements
 * removes the listener.
 */
using MideRel;
using MideRel.Logs;
using PirateKings.Framework.DataTypes;
using PirateKings.Input;
using UnityEngine;
using PirateKings.GUI.Darkbackground;
using PirateKings.Managers.IncentiveManager;
using strange.extensions.command.impl;

using PirateKings.Framework.Commands;
using PirateKings.Framework.Commands.IncentiveReward;

public class OutOfSpinsPopupCommand : OutOfSpinsFunnelPopupCommand
{
	[Inject]
	public GUIManager GuiManager { get; set; }
	
	public OutOfSpinsPopupCommand()
	{
	}
	
	public override void Execute()
	{
		base.Execute();
		SubscribeToInAppPurchaseCompleteEvent();

		GuiManager.ShowOutOfSpins(PopupTrigger.OutOfSpins);
		
		MideRel.JellyServiceLocator.CoroutineService.StartCoroutine(JellySingletonHolder<SpinBar, SpinBar>.Instance.PlayNoMoreSpinsEffect());
	}
	
	private void OnInAppPurchaseComplete(bool wasSucceful)
	{
		// A successful purchase fails the step; an unsuccessful one is ignored, so the command
		// keeps waiting for the popup close, which releases it.
		if(wasSucceful)
		{
			Fail();
			return;
		}
	}
	
	public override void DismissCommandElements()
	{
		base.DismissCommandElements();
		
		UnsubscribeToInAppPurchaseCompleteEvent();
	}
	
	private void SubscribeToInAppPurchaseCompleteEvent()
	{
		// Removing first avoids a second subscription if Execute runs twice.
		JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete -= OnInAppPurchaseComplete;
		JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete += OnInAppPurchaseComplete;
	}
	
	private void UnsubscribeToInAppPurchaseCompleteEvent()
	{
		JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete -= OnInAppPurchaseComplete;
	}
}
