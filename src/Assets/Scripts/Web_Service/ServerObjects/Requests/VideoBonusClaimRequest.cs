/*
 * Player request for a video bonus claim, carrying a retry count, a placement type and an optional
 * funnel step index.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
	internal class VideoBonusClaimRequest : BasePlayerRequest
	{
		public int RetryCount { get; set; }
		public int? OutOfSpinsFunnelStepIndex { get; set; }
		public RewardedVideoPlacementType PlacementType { get; set; }

		/// <summary>
		/// The funnel index defaults to null, so callers outside that flow can omit it and the
		/// property stays unset.
		/// </summary>
		public VideoBonusClaimRequest(string secretKey, string sessionToken, string businessToken, int retryCount, RewardedVideoPlacementType placementType, int? OutOfSpinFunnelIndex=null)
			: base(secretKey, sessionToken, businessToken)
		{
			RetryCount = retryCount;
			PlacementType = placementType;
			OutOfSpinsFunnelStepIndex = OutOfSpinFunnelIndex;
		}
	}
}
