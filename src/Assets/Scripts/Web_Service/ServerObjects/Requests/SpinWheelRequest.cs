/*
 * Player request carrying an expected wheel result as an int.
 */
namespace Assets.Scripts.Web_Service.ServerObjects.Requests
{
    internal class SpinWheelRequest : BasePlayerRequest
    {
        /// <summary>
        /// Value used when the caller gives no expected result: the three-argument constructor
        /// chains to the four-argument one with -1.
        /// </summary>
        public const int DEFAULT_EXPECTED_RESULT = -1;
        
        public int ExpectedResult;

        public SpinWheelRequest(string secretKey, string sessionToken, string businessToken)
            : this(secretKey, sessionToken, businessToken, DEFAULT_EXPECTED_RESULT)
        {
        }

        public SpinWheelRequest(string secretKey, string sessionToken, string businessToken, int expectedResult)
            : base(secretKey, sessionToken, businessToken)
        {
            ExpectedResult = expectedResult;
        }
    }
}
