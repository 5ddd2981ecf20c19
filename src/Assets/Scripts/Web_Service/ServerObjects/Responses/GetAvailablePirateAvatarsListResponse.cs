/*
 * Response listing the player's avatars plus chest-buy button data, two status flags and the
 * pirate credit amount.
 */
using PirateKings.Game.MyPirateAvatar.Response;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
	public class GetAvailablePirateAvatarsListResponse : BaseServerResponse
	{
		public UserPirateAvatar[] Avatars;
		public BuyChestButton BuyChestButton;
		public bool HasAllPirates;
		public bool CanBuyChest;
		public int PirateCreditsAmount;
	}
}
