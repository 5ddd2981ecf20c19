/*
 * Adds no fields; all content comes from the base response.
 */
using Assets.Scripts.Web_Service.ServerObjects.DataObjects;
using Assets.Scripts.Web_Service.ServerObjects.Responses;

namespace PirateKings.Web_Service.ServerObjects.Responses
{
	public class SendGiftBoxResponse : BaseServerResponse
	{
	}



}
