/*
 * Player request carrying the expected slot result; the field is readonly, so it is fixed once the
 * constructor sets it.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
	public class SlotSpinRequest : BasePlayerRequest
	{
		public readonly SlotMachineResultType ExpectedResult;

		public SlotSpinRequest(string secretKey, string sessionToken, string businessToken, SlotMachineResultType expectedResult)
			: base(secretKey, sessionToken, businessToken)
		{
			ExpectedResult = expectedResult;
		}
	}
}
