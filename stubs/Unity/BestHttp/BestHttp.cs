// Stand-in for Best HTTP (BestHTTP): requests over real HTTP, the callback delivered on the engine's main thread.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Post
	}

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	/// <summary>Held only; the requests carry no credentials.</summary>
	public class Credentials { }

	public static class HTTPManager
	{
		static HttpClient _client;

		/// <summary>
		/// Never read here, because no response cache exists; Best HTTP caches responses unless
		/// this is set.
		/// </summary>
		public static bool IsCachingDisabled { get; set; }
		public static bool KeepAliveDefaultValue { get; set; }
		public static TimeSpan MaxConnectionIdleTime { get; set; } = TimeSpan.FromSeconds(20);

		/// <summary>One client for every request, made on first use from the settings above.</summary>
		internal static HttpClient Client
		{
			get
			{
				if (_client == null)
				{
					var handler = new SocketsHttpHandler { PooledConnectionIdleTimeout = MaxConnectionIdleTime, UseCookies = false };
					_client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
				}
				return _client;
			}
		}
	}

	public class HTTPRequest
	{
		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			Callback = callback;
		}

		public Uri Uri { get; private set; }
		public HTTPMethods MethodType { get; private set; }
		public OnRequestFinishedDelegate Callback { get; set; }
		public byte[] RawData { get; set; }
		public Credentials Credentials { get; set; }
		/// <summary>
		/// UseStreaming and DisableRetry are stored but never read: the body always arrives whole
		/// and a failure is never retried, unlike Best HTTP, which streams fragments when asked and
		/// retries some failures unless DisableRetry is set.
		/// </summary>
		public bool UseStreaming { get; set; }
		public bool DisableRetry { get; set; }
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
		public HTTPResponse Response { get; private set; }
		public Exception Exception { get; internal set; }

		/// <summary>Runs on a background task; the callback gets a null response when the request failed.</summary>
		public HTTPRequest Send()
		{
			Task.Run(async () =>
			{
				try
				{
					var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
					if (RawData != null)
					{
						message.Content = new ByteArrayContent(RawData);
					}
					message.Headers.ConnectionClose = !HTTPManager.KeepAliveDefaultValue;
					using (var cts = new System.Threading.CancellationTokenSource(Timeout))
					using (var reply = await HTTPManager.Client.SendAsync(message, cts.Token))
					{
						byte[] data = await reply.Content.ReadAsByteArrayAsync(cts.Token);
						Response = new HTTPResponse(data);
					}
				}
				catch (Exception e)
				{
					Exception = e is OperationCanceledException ? new TimeoutException("Request timed out: " + Uri, e) : e;
					Response = null;
				}
				EngineHost.Post(() =>
				{
					if (Callback != null)
					{
						Callback(this, Response);
					}
				});
			});
			return this;
		}
	}

	public class HTTPResponse
	{
		string _text;

		public HTTPResponse(byte[] data)
		{
			Data = data ?? new byte[0];
		}

		public byte[] Data { get; private set; }

		public string DataAsText => _text ?? (_text = Encoding.UTF8.GetString(Data));
	}
}
