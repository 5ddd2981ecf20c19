/*
 * Shows the Facebook connect popup as one step of the out-of-spins funnel, but only while the
 * player is not logged in to Facebook; otherwise the step releases at once. While the popup is up
 * it listens for the connect click, which fails the command, whereas closing the popup goes
 * through the inherited release. DismissCommandElements drops the click listener together with the
 * base popup-closed listener.
 */
using PirateKings.Managers.Analytics;
using MideRel;
using MideRel.Logs;
using UnityEngine;
using PirateKings.Framework.Commands.IncentiveReward;
using Facebook.Unity;
using strange.extensions.command.impl;

public class FacebookConnectPopupCommand : OutOfSpinsFunnelPopupCommand
{
	[Inject]
	public GUIManager GuiManager {get;set;}
	
	public FacebookConnectPopupCommand()
	{
	}

	public override void Execute()
	{
		base.Execute();
		
		bool checkPreconditions = CheckPreconditions();
		if(checkPreconditions)
		{
			SubscribeToFacebookConnectClicked();
			
			GuiManager.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Connect, PopupTrigger.OutOfSpins);
		}
		else
		{
			Release();
		}
	}
	
	public override bool CheckPreconditions()
	{
		PirateKingsFacebook pkFb = JellyServiceLocator.PirateKingsFacebook;
		return (pkFb.IsLoggedIn == false);
	}
	
	private void OnFacebookConnectClicked()
	{
		Fail();
	}
	
	public override void DismissCommandElements()
	{
		UnsubscribeToFacebookConnectClicked();
		
		base.DismissCommandElements();
	}

	private void SubscribeToFacebookConnectClicked()
	{
		// Removing before adding keeps a single subscription if this runs twice.
		JellyServiceLocator.GameplayEventBus.FacebookConnectClicked -= OnFacebookConnectClicked;
		JellyServiceLocator.GameplayEventBus.FacebookConnectClicked += OnFacebookConnectClicked;
	}
	
	private void UnsubscribeToFacebookConnectClicked()
	{
		JellyServiceLocator.GameplayEventBus.FacebookConnectClicked -= OnFacebookConnectClicked;
	}
}
