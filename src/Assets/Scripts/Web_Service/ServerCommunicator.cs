/*
 * Runs one web-service call at a time as Unity coroutines. The public WebServiceCall overloads
 * wait until no call is in flight, store the request in the shared _currentCommand, then start the
 * attempt-numbered WebServiceCall. That coroutine builds the URL, polls the communication bus each
 * frame until it finishes, reports an error or times out, and then parses the JSON reply.
 * _isCalling is the flag the overloads wait on, and the timeout, error, parse-failure and
 * completion paths all clear it. Timeouts and unparsed replies pass the next attempt to the
 * subclass's RequestRetry, while a transport error or an exhausted attempt limit ends in
 * ConnectionFailure.
 */
namespace Assets.Scripts.Web_Service
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    using MideRel.Extensions;
    using UnityEngine;

    using global::Web_Service.ServerObjects;

    using PirateKings.Framework.Services;
    using PirateKings.Web_Service;

    public abstract class ServerCommunicator : IDisposable
    {
        /// <summary>
        /// Set when an attempt starts and cleared when it ends; IsCallingWebService exposes it, so
        /// the public entry points queue behind a running call.
        /// </summary>
        protected bool            _isCalling;
        /// <summary>
        /// Only written in this class: each attempt stamps it as Time.time plus RetryMinDelay
        /// before the request goes out.
        /// </summary>
        protected float           _nextRetryMinTime;
        /// <summary>
        /// Typed as object because the WebCommand type depends on T. The attempt coroutine casts it
        /// back, so it must hold a WebCommand of the same T. Set by the public entry points and
        /// nulled by ConnectionFailure.
        /// </summary>
        protected object          _currentCommand;
        /// <summary>
        /// Default attempt limit, used when a command's RetriesCount is null or not positive; with
        /// 3, attempts 0, 1 and 2 run and attempt 3 goes to ConnectionFailure.
        /// </summary>
        protected int             MaxTimeoutRetries;
        protected string          CurrentFunctionName;
        /// <summary>
        /// Prefix of every URL BuildURL produces; set once in the constructor.
        /// </summary>
        private readonly string   ServerBaseAddress;
        protected float           RetryMinDelay;
        /// <summary>
        /// Per-attempt timeout in seconds, compared against Time.time, used when a command has no
        /// positive TimeoutDelay.
        /// </summary>
        protected float           RequestTimeout;

        public bool     SimulateFailure = false;
        /// <summary>
        /// Reset to false whenever an attempt times out.
        /// </summary>
        public bool     SimulateTimeout = false;

        /// <summary>
        /// Raised after an attempt times out, once the retry coroutine has been started.
        /// </summary>
        public event Action OnTimeout;
        /// <summary>
        /// Raised by ConnectionFailure before the callbacks receive their failure result.
        /// </summary>
        public event Action OnCompleteConnectionFailure;

        // Those fields used for tracking reasons of client/server out of sync - should be removed when this situation will never happen or will happen but would never captured by this method
        public event Action OnOutOfSync;

        /// <summary>
        /// An event can only be invoked from its declaring class, so subclasses raise OnOutOfSync
        /// through this method.
        /// </summary>
        protected void OutOfSyncSafeInvoke()
        {
            OnOutOfSync.SafeInvoke();
        }

        /// <summary>
        /// Subclass hook run on each parsed reply; the callbacks run only when it returns true, and
        /// the call ends either way.
        /// </summary>
        protected abstract bool AttemptProcessResponse(BaseServerResponse result);
        /// <summary>
        /// Subclass hook for the next attempt; the attempt coroutine passes the next attempt
        /// number, takeDefaultRetryCount false, its computed limit as actualRetryCount and
        /// doRetryDelayBefore true.
        /// </summary>
        protected abstract IEnumerator RequestRetry<T>(
            int retryCount,
            bool takeDefaultRetryCount = true,
            int actualRetryCount = 1,
            bool doRetryDelayBefore = false)
            where T : BaseServerResponse, new();
        
        public bool IsCallingWebService
        {
            get { return _isCalling; }
        }

        protected ServerCommunicator(int maxTimeoutRetries, string serverBaseAddress, float retryMinDelay, float requestTimeout)
        {
            this.MaxTimeoutRetries = maxTimeoutRetries;
            this.ServerBaseAddress = serverBaseAddress;
            this.RetryMinDelay = retryMinDelay;
            this.RequestTimeout = requestTimeout;
        }

        /// <summary>
        /// Immutable description of one request, kept in _currentCommand so that every attempt
        /// reuses the same function, body, path parameters and callbacks; a null RetriesCount or
        /// TimeoutDelay falls back to the defaults, as zero does.
        /// </summary>
        protected class WebCommand<T> where T : BaseServerResponse
        {
            public WebCommand(string functionName, byte[] postData, string[] parameters, List<Action<T>> callbacks, int? retriesCount = null, float? timeoutDelay = null)
            {
                FunctionName = functionName;
                PostData = postData;
                Parameters = parameters;
                Callbacks = callbacks;
                RetriesCount = retriesCount;
                TimeoutDelay = timeoutDelay;
            }

            public List<Action<T>> Callbacks { get; private set; }
            public string FunctionName { get; private set; }
            public string[] Parameters { get; private set; }
            public byte[] PostData { get; private set; }
            public int? RetriesCount { get; private set; }
            public float? TimeoutDelay { get; private set; }
        }

        /// <summary>
        /// Waits for any call in flight, then runs the command from attempt 0 with retryCount as its
        /// attempt limit, as WebServiceCall does, and customTimeout as its timeout.
        /// </summary>
        public IEnumerator WebServiceCallWithCustomTimeout<T>(
            string functionName, byte[] postData, List<Action<T>> callbacks,
            int retryCount, int customTimeout,
            params string[] parameters)
            where T : BaseServerResponse, new()
        {
            while (IsCallingWebService)
            {
                yield return new WaitForEndOfFrame();
            }

            // customTimeout becomes the float TimeoutDelay; a value of 0 or less leaves the
            // attempt on RequestTimeout.
            _currentCommand = new WebCommand<T>(functionName, postData, parameters, callbacks, retryCount, customTimeout);
            yield return CoroutineService.StartCoroutine(WebServiceCall<T>(0));
        }

        public virtual IEnumerator WebServiceCallWithDelay<T>(
            string functionName, byte[] postData, List<Action<T>> callbacks,
            int retryCount, float delayAmount,
            params string[] parameters)
            where T : BaseServerResponse, new()
        {
            // A zero or negative delay skips the wait; the call still queues behind any call in
            // flight.
            if (delayAmount > 0)
            {
                yield return new WaitForSeconds(delayAmount);
            }

            yield return CoroutineService.StartCoroutine(WebServiceCall<T>(functionName, postData, callbacks, retryCount, 0f, parameters)); //  the 0f is for timeout delay so it won't use the command's instead
        }

        public virtual IEnumerator WebServiceCall<T>(
            string functionName,
            byte[] postData,
            List<Action<T>> callbacks,
            int retriesCount = 0,
            float timeoutDelay = 0f,
            params string[] parameters)
            where T : BaseServerResponse, new()
        {
            while (IsCallingWebService)
            {
                yield return null;
            }

            CurrentFunctionName = functionName;
            // Once the flag clears, this overwrites _currentCommand, so only one command is held
            // at a time.
            _currentCommand = new WebCommand<T>(functionName, postData, parameters, callbacks, retriesCount, timeoutDelay);
            yield return CoroutineService.StartCoroutine(WebServiceCall<T>(0));
        }

        protected IEnumerator WebServiceCall<T>(int currentRetryNumber)
            where T : BaseServerResponse, new()
        {
            // Needs _currentCommand to be a WebCommand of this T: a command of another T throws
            // InvalidCastException, and a null one fails at the next property read.
            WebCommand<T> webCommand = (WebCommand<T>)_currentCommand;

            // Example: with MaxTimeoutRetries 3, a RetriesCount of null, 0 or -2 keeps 3, while 5
            // gives 5.
            int allowedRetryCount = MaxTimeoutRetries;
            if (webCommand.RetriesCount.HasValue)
            {
                if (webCommand.RetriesCount.Value > 0)
                {
                    allowedRetryCount = Math.Max(1, webCommand.RetriesCount.Value);
                }
            }

            // SR: For some reason there are those 2 retriesCount that are independent
            float actualTimeout;
            // A positive TimeoutDelay overrides RequestTimeout for this attempt; null, 0 or a
            // negative value fall back to it.
            if (webCommand.TimeoutDelay != null && webCommand.TimeoutDelay.Value > 0)
            {
                actualTimeout = webCommand.TimeoutDelay.Value;
            }
            else
            {
                actualTimeout = RequestTimeout;
            }

            // Attempts count from 0, so a limit of 2 lets attempts 0 and 1 run, and attempt 2
            // fails all callbacks without setting _isCalling.
            if (currentRetryNumber >= allowedRetryCount)
            {
                ConnectionFailure(webCommand.Callbacks);
            }
            else
            {
                _isCalling = true;

                // Stamped before the request is sent, so the minimum retry gap counts from the
                // start of this attempt.
                _nextRetryMinTime = Time.time + RetryMinDelay;

                string url = BuildURL(webCommand.FunctionName, webCommand.Parameters);
                ICommunicationBus communicator = CreateCommunicator(url, webCommand);

                Debugger.Log(string.Format("{1} Wait for WWW ({0})", communicator.Url, DateTime.Now.ToString("T")), Debugger.LogLevelType.Log);

                // Example: Time.time 100 and actualTimeout 15 give a deadline of 115, checked once
                // per frame.
                float timeoutTime = Time.time + actualTimeout;
                // Stops as soon as the bus reports done or a non-empty error.
                while (!communicator.IsDone && string.IsNullOrEmpty(communicator.Error))
                {
                    if (Time.time >= timeoutTime)
                    {
                        SimulateTimeout = false;
                        Debugger.Log(string.Format("{0} WWW timeout", DateTime.Now.ToString("T")), Debugger.LogLevelType.Log);
                        // The flag is cleared before the retry coroutine starts.
                        EndWebServiceCall();
                        CoroutineService.StartCoroutine(RequestRetry<T>(currentRetryNumber + 1, false, allowedRetryCount, true));

                        OnTimeout.SafeInvoke();
                        // SR: the retrying logic in this case should should not be increasing the timer oon each failure since this is actually the finish of the full timer - it's too confusing therfore the bool parameter was added as preventing the retiring in this case
                        yield break;
                    }
                    yield return null;
                }
                
                // A transport error ends the whole call through ConnectionFailure and starts no
                // retry.
                if (!string.IsNullOrEmpty(communicator.Error))
                {
                    Debugger.Log("WWW error - retrying: " + url + ": " + communicator.Error, Debugger.LogLevelType.Error);
                    ConnectionFailure(webCommand.Callbacks);
                }
                else
                {
                    Debugger.Log("WWW returned " + communicator.Url);
                    // With no callbacks the body is never read or parsed, and the call just ends
                    // at the EndWebServiceCall below.
                    if (webCommand.Callbacks != null && webCommand.Callbacks.Count > 0)
                    {
                        T response = null;
                        // GetResponseText is virtual, so subclasses can change how the body is
                        // read; the JSON load runs as its own coroutine and reports through the
                        // lambda.
                        string responseText = GetResponseText(communicator);
                        yield return CoroutineService.StartCoroutine(JsonUtil.LoadJsonData<T>(responseText, r => { response = r; })); // SR: Note that this can be optimized - we are paying GC costs for calling this callback

                        // If the loader left response null, this is handled like a timeout: the
                        // call ends, the next attempt goes to RequestRetry and OnTimeout fires.
                        if (response == null)
                        {
                            EndWebServiceCall();
                            CoroutineService.StartCoroutine(RequestRetry<T>(currentRetryNumber + 1, false, allowedRetryCount, true));
                            if (OnTimeout != null)
                            {
                                OnTimeout();
                            }
                            yield break;
                        }
                        else
                        {
                            // Callbacks run in list order, and null entries are skipped; if
                            // AttemptProcessResponse returns false, none of them run.
                            if (AttemptProcessResponse(response))
                            {
                                foreach (var callback in webCommand.Callbacks)
                                {
                                    if (callback != null)
                                    {
                                        callback(response);
                                    }
                                }
                            }
                        }
                    }

                    EndWebServiceCall();
                }
            }
        }

        /// <summary>
        /// Virtual factory for the transport; by default it passes the URL, the command's PostData
        /// and a fixed 10f to a WSCommunicator.
        /// </summary>
        protected virtual ICommunicationBus CreateCommunicator<T>(string url, WebCommand<T> command) where T : BaseServerResponse, new()
        {
            return new WSCommunicator(url, command.PostData, 10f);
        }

        protected virtual string GetResponseText(ICommunicationBus communicator)
        {
            return communicator.Text;
        }

        /// <summary>
        /// Clears only the flag; _currentCommand stays as it is.
        /// </summary>
        protected void EndWebServiceCall()
        {
            _isCalling = false;
        }

        /// <summary>
        /// Ends the call for good: it clears the flag, raises OnCompleteConnectionFailure and drops
        /// _currentCommand, then hands every callback the same new T with IsConnectionFailure set.
        /// </summary>
        protected void ConnectionFailure<T>(List<Action<T>> callbacks) where T : BaseServerResponse, new()
        {
            _isCalling = false;
            EndWebServiceCall();

            OnCompleteConnectionFailure.SafeInvoke();
            _currentCommand = null;

            if (callbacks != null)
            {
                T timeoutResult = new T();
                timeoutResult.IsConnectionFailure = true;

                foreach (Action<T> callback in callbacks)
                {
                    callback(timeoutResult);
                }
            }
        }

        /// <summary>
        /// Builds B/F/a/b?T for base B, function F and parameters a and b, or B/F/?T with no
        /// parameters, where T is DateTime.Now.ToOADate(). The Uri round trip escapes characters
        /// not allowed in a URI and throws UriFormatException unless the result is an absolute URI.
        /// </summary>
        protected string BuildURL(string FunctionName, params string[] parameters)
        {
            var urlBuilder = new StringBuilder(string.Format("{0}/{1}", ServerBaseAddress, FunctionName));
            if (parameters != null && parameters.Length > 0)
            {
                foreach (string param in parameters)
                {
                    urlBuilder.AppendFormat("/{0}", param);
                }
            }
            else
            {
                urlBuilder.Append("/");
            }

            urlBuilder.AppendFormat("?{0}", DateTime.Now.ToOADate());

            Uri uri = new Uri(urlBuilder.ToString());
            return uri.AbsoluteUri;
        }

        /// <summary>
        /// Filled by the injector; every entry point starts its coroutines through it, so it must
        /// be set before the first call.
        /// </summary>
        [Inject]
        public ICoroutineService CoroutineService { get; set; }


        public void Dispose()
        {
            // Nothing to do here...
        }
    }
}
