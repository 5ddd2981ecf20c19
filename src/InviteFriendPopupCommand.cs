/*
 * Shows the friend invite popup as an out-of-spins funnel step when the player is logged in to
 * Facebook and either has not granted friends permission or still has friends left to invite.
 * Closing the popup releases the step, unless the full invite popup was announced meanwhile, in
 * which case it fails. The listener for that announcement is added before the precondition check,
 * so DismissCommandElements, reached through either Release or Fail, must remove it even when the
 * step is skipped.
 */
using MideRel;
using MideRel.Logs;
using UnityEngine;
using PirateKings.Framework.Commands.IncentiveReward;
using Facebook.Unity;
using strange.extensions.command.impl;
using PirateKings.Managers.Analytics;

public class InviteFriendPopupCommand : OutOfSpinsFunnelPopupCommand
{
	private bool _wasFacebookInviteFullPopupShown;
	
	[Inject]
	public GUIManager GuiManager { get; set; }
	
	[Inject]
	public InvitePopup InvitePopup { get; set; }
	
	public InviteFriendPopupCommand()
	{
	}

	public override void Execute()
	{
		base.Execute();
		
		SubscribeFacebookInviteFullPopupShown();
		
		bool checkPreconditions = CheckPreconditions();
		
		if(checkPreconditions)
		{
			CoroutineService.StartCoroutine(InvitePopup.Show(AnalyticsManager.ExtraData.OutOfSpinsPopup, true, PopupTrigger.OutOfSpins));
		}
		else
		{
			Release();
		}
	}
	
	public override bool CheckPreconditions()
	{
		PirateKingsFacebook pkFb = JellyServiceLocator.PirateKingsFacebook;
		
		if (pkFb.IsLoggedIn == false)
		{
			return false;
		}
		
		if(pkFb.IsFriendsPermissionGranted == false)
		{
			return true;
		}
		
		// More than one invitable friend is required: with exactly 1 this is false and the step is
		// skipped.
		var hasMoreFriendsToInvite = pkFb.InvitableFriendsAmount > 1;
		return (InvitePopup.DidInviteAll == false && hasMoreFriendsToInvite);
	}
	
	public override void OnPopupClosedClicked()
	{
		if(_wasFacebookInviteFullPopupShown)
		{
			Fail();
		}
		else
		{
			Release();
		}
	}
	
	private void FacebookInviteFullPopupShown()
	{
		_wasFacebookInviteFullPopupShown = true;
	}

	public override void DismissCommandElements()
	{
		base.DismissCommandElements();
		
		UnsubscribeFacebookInviteFullPopupShown();
	}
	
	private void SubscribeFacebookInviteFullPopupShown()
	{
		JellyServiceLocator.GameplayEventBus.FacebookInviteFullPopupShown -= FacebookInviteFullPopupShown;
		JellyServiceLocator.GameplayEventBus.FacebookInviteFullPopupShown += FacebookInviteFullPopupShown;
	}
	
	private void UnsubscribeFacebookInviteFullPopupShown()
	{
		JellyServiceLocator.GameplayEventBus.FacebookInviteFullPopupShown -= FacebookInviteFullPopupShown;
	}
}
