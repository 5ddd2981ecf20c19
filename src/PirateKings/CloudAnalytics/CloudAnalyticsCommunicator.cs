using System;
using System.Collections;
using System.Text;
using MideRel.Utils;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.CloudAnalytics
{
    public class CloudAnalyticsCommunicator
    {
	    /// <summary>
	    /// Seconds of game time. With timeScale at 0 the time never advances, so the timeout never
	    /// fires.
	    /// </summary>
	    public const float TIMEOUT_SECS = 30f;
	    
        public CloudAnalyticsCommunicator(string serverBaseAddress) 
        {
            ChangeAnalyticsUrl(serverBaseAddress);
        }

        public string ServerBaseAddress { get; set; }

        public void ChangeAnalyticsUrl(string newAddress)
        {
            ServerBaseAddress = newAddress;
        }

        public void SendRequest<TRequest>(string endPoint, TRequest request, Action<ServerResponse> callback = null) where TRequest : class
        {            
	        var requestAsJson = JsonUtil.Serialize(request);
	        var preparedEndPoint = BuildUrl(endPoint);
	        // The coroutine runs on a shared helper object, so it does not depend on the caller
	        // staying alive.
	        JBMonoHelper.HelperGameObject.StartCoroutine(SendWebRequest(preparedEndPoint, requestAsJson, callback));
        }

        private string BuildUrl(string endPoint)
        {
	        // Joined with a single slash, so a trailing slash on the base address gives a double
	        // slash in the URL.
	        var baseUri = new Uri(string.Format("{0}/{1}", ServerBaseAddress, endPoint));
            return baseUri.AbsoluteUri;
        }
        
        /// <summary>
        /// The coroutine sends a request to the server then wait for a response.
        /// Continue as soon as the request gets a reply from the server or until
        /// the timeout has been reached.
        /// </summary>
        /// <param name="url">The URL to send the request to</param>
        /// <param name="postData"></param>
        /// <param name="callback">receives the server response</param>
        private IEnumerator SendWebRequest(string url, string postData, Action<ServerResponse> callback)
        {
	        var timeout = Time.time + TIMEOUT_SECS;
	        // The body is encoded as ASCII, so any character outside ASCII in the JSON becomes
	        // '?'.
	        var webRequest = new WWW(url, Encoding.ASCII.GetBytes(postData));
	        // Stops polling on completion, on an error or at the timeout, whichever comes first.
	        while (!webRequest.isDone && webRequest.error == null && Time.time < timeout)
	        {
		        yield return null;
	        }
	        var responseStatus = ResponseStatusType.Ok;
	        var errorMessage = string.Empty;
	        // A request that is not done is always reported as a timeout, even if it also has an
	        // error.
	        if (!webRequest.isDone)
	        {
		        responseStatus = ResponseStatusType.Timeout;
		        errorMessage = string.Format("Timeout on gcp request {0}.", url);
	        }
	        else if (webRequest.error != null)
	        {
		        responseStatus = ResponseStatusType.Fail;
		        errorMessage = webRequest.error;
	        }
	        // The response body is never passed on, so callbacks only see the status and error
	        // text.
	        var response = new ServerResponse(0, responseStatus, string.Empty, errorMessage);
	        callback.SafeInvoke(response);
        }
    }
}
