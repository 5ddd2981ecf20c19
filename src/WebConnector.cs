/*
 * Performs one HTTP request through HttpWebRequest's asynchronous API and exposes the outcome as
 * polled properties. A POST first writes the body in OnReceivedRequestStream and then asks for the
 * response, while a GET goes straight to the response. OnReceivedResponse reads the body into
 * text. Each asynchronous step is guarded by RegisterTimeout, which aborts the request if the step
 * outlasts the timeout. The callbacks run on thread-pool threads, so text and error are final only
 * once isDone is true.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

public class WebConnector
{
	//---------------------------------------------------------------

	public bool isDone
	{
		get;
		private set;
	}
	public string text 
	{
		get;
		private set;
	}
	public string error 
	{
		get;
		private set;
	}
	public string url 
	{
		get;
		private set;
	}

    private const string POST_CONTENT_TYPE = "application/x-www-form-urlencoded";

	readonly HttpWebRequest _request;

	//---------------------------------------------------------------
	public WebConnector(string url, byte[] postData, float timeout = 10f)
	{
		isDone = false;
		text = string.Empty;
		error = string.Empty;
        
		this.url = url;
        
		_request = (HttpWebRequest)WebRequest.Create(url);
		_request.Proxy = null;
		_request.AuthenticationLevel = System.Net.Security.AuthenticationLevel.None;
		_request.Headers["Accept-Encoding"] = "gzip";
		_request.AutomaticDecompression = DecompressionMethods.GZip;
		// Converts seconds to milliseconds, so the default 10 becomes 10000; asynchronous calls
		// ignore this property, which is why RegisterTimeout enforces it.
		_request.Timeout = (int)(timeout * 1000.0f);

		if (postData != null)
		{
			_request.Method = "POST";
			// Disable async buffering
			// uses Content-Length header instead of chunked Transfer-Encoding
			_request.AllowWriteStreamBuffering = false;
			_request.ContentLength = postData.Length;
			_request.ContentType = POST_CONTENT_TYPE;
			RegisterTimeout(_request.BeginGetRequestStream(OnReceivedRequestStream, postData));
		}
		else
		{
			RegisterTimeout(_request.BeginGetResponse(OnReceivedResponse, null));
		}
	}

	//---------------------------------------------------------------
	// Private methods
	//---------------------------------------------------------------
	void RegisterTimeout(IAsyncResult ar)
	{
		// Waits once on the step's handle, and if the handle isn't signalled within the timeout,
		// OnTimeout aborts the request.
		ThreadPool.RegisterWaitForSingleObject(ar.AsyncWaitHandle, OnTimeout, null, _request.Timeout, true);
	}

	//---------------------------------------------------------------
	void OnTimeout(object state, bool timedOut)
	{
		if (timedOut)
		{
			// Abort makes the pending End call throw, so the failure reaches error through the
			// callbacks' catch blocks.
			_request.Abort();
		}
	}

	//---------------------------------------------------------------
	void OnReceivedRequestStream(IAsyncResult ar)
	{
		try
		{
			byte[] _postData = (byte[])ar.AsyncState;
			using (Stream stream = _request.EndGetRequestStream(ar))
			{
				// Upload the POST data
				stream.Write(_postData, 0, _postData.Length);
				stream.Close();
			}
			RegisterTimeout(_request.BeginGetResponse(OnReceivedResponse, null));
		}
		catch (Exception e)
		{
			error = e.Message;
			// isDone is set here because a failed upload never reaches the response step.
			isDone = true;
			Exception temp = e;
			do
			{
				Debug.Log(temp.Message + " " + temp.StackTrace);
				temp = temp.InnerException;
			} while (temp != null);
		}
	}

	//---------------------------------------------------------------
	void OnReceivedResponse(IAsyncResult ar)
	{
		try
		{
			using (WebResponse response = _request.EndGetResponse(ar))
			{
				var read = new StreamReader(response.GetResponseStream());
				text = read.ReadToEnd().Trim();
				response.Close();
			}
		}
		catch (Exception e)
		{
			error = e.Message;
			Exception temp = e;
			do
			{
				Debug.Log(temp.Message + " " + temp.StackTrace);
				temp = temp.InnerException;
			} while (temp != null);
		}
		// Set after both paths, so success and failure alike end the caller's wait.
		isDone = true;
	}
}
