/*
 * Out-of-spins funnel step offering a rewarded video, shown only when videos are available and the
 * out-of-spins video cap is not reached; otherwise it releases. While the popup is open, a fully
 * watched video fails the step, and closing the popup releases it through the base class.
 */
using MideRel;
using MideRel.Logs;
using PirateKings.Managers.Analytics;
using UnityEngine;
using Facebook.Unity;
using strange.extensions.command.impl;
using PirateKings.Managers.IncentiveManager;
using PirateKings.Framework.Services;
using PirateKings.Framework.DataTypes;

public class WatchVideoPopupCommand : OutOfSpinsFunnelPopupCommand
{
	[Inject]
	public IPopupManager PopupManager {get;set;}
	
	[Inject]
	public IIncentiveManager IncentiveManager {get;set;}
	

	public WatchVideoPopupCommand()
	{
	}

	public override void Execute()
	{
		base.Execute();
		
		bool checkPreconditions = CheckPreconditions();
		if(checkPreconditions)
		{
			SubscribeToVideoWatchedCompletely();
			
			ShowWatchVideoPopup();
		}
		else
		{
			Release();
		}
	}
	
	public override bool CheckPreconditions()
	{
		var isVideoAvailable = IncentiveManager.IsVideosAvailable;
		// This checks the out-of-spins cap, not the main-screen cap that PlayIncentiveVideoCommand
		// checks.
		var isUserHaveMoreVideos = IncentiveManager.ReachedOutOfSpinsRVMaxCap == false;
		
		var canPlayVideo = isVideoAvailable && isUserHaveMoreVideos;

		return canPlayVideo;
	}
	private void OnVideoWatchedCompletely(int watchedVideosCount, SupersonicPlacement placement)
	{
		Fail();
	}
	
	private void ShowWatchVideoPopup()
	{
		PopupManager.ShowPopup(PopupNamesType.WactchVideo);
	}
	
	public override void DismissCommandElements()
	{
		base.DismissCommandElements();
		
		UnsubscribeToVideoWatchedCompletely();
	}
	
	private void SubscribeToVideoWatchedCompletely()
	{
		// Removing first keeps one subscription if this runs again; DismissCommandElements removes
		// it after the base listener.
		IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
		IncentiveManager.VideoWatchedCompletely += OnVideoWatchedCompletely;
	}
	
	private void UnsubscribeToVideoWatchedCompletely()
	{
		IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
	}
}
