namespace Assets.Scripts.Web_Service
{
    using System.Collections;

    using UnityEngine;

    /// <summary>
    /// The game's communicator: every reply that parsed is handed to the callbacks, and a timed-out
    /// or unparsable call is sent again after the retry delay until its attempts are used up.
    /// </summary>
    public class SimpleRetryCommunicator : ServerCommunicator
    {
        public SimpleRetryCommunicator(int maxTimeoutRetries, string serverBaseAddress, float retryMinDelay, float requestTimeout)
            : base(maxTimeoutRetries, serverBaseAddress, retryMinDelay, requestTimeout)
        {
        }

        protected override bool AttemptProcessResponse(BaseServerResponse result)
        {
            return true;
        }

        /// <summary>
        /// Waits until the earliest retry time when asked to, then runs attempt retryCount of the
        /// stored command; the attempt itself fails the command once retryCount reaches its limit.
        /// </summary>
        protected override IEnumerator RequestRetry<T>(int retryCount, bool takeDefaultRetryCount = true, int actualRetryCount = 1, bool doRetryDelayBefore = false)
        {
            if (doRetryDelayBefore)
            {
                while (Time.time < _nextRetryMinTime)
                {
                    yield return null;
                }
            }

            Debugger.Log(string.Format("Retry {0} of {1} ({2})", retryCount, takeDefaultRetryCount ? MaxTimeoutRetries : actualRetryCount, CurrentFunctionName), Debugger.LogLevelType.Log);
            yield return CoroutineService.StartCoroutine(WebServiceCall<T>(retryCount));
        }
    }
}
