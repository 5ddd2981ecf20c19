// Stand-in for the Facebook SDK for Unity (Facebook.Unity, Facebook.MiniJSON): one local user signs in; calls answer from their arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.MiniJSON
{
	/// <summary>MiniJSON's Serialize on top of Newtonsoft.</summary>
	public static class Json
	{
		public static string Serialize(object obj) => Newtonsoft.Json.JsonConvert.SerializeObject(obj);
	}
}

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod { GET, POST, DELETE }
	public enum OGActionType { SEND, ASKFOR, TURN }

	/// <summary>The local user the stand-in signs in. Defaults come from FB_STANDIN_USER_ID / FB_STANDIN_USER_NAME.</summary>
	public static class FacebookStandInSettings
	{
		public static string UserId { get; set; } = Environment.GetEnvironmentVariable("FB_STANDIN_USER_ID") ?? "100000000000001";
		public static string UserName { get; set; } = Environment.GetEnvironmentVariable("FB_STANDIN_USER_NAME") ?? "Local Player";
		public static string Token { get; set; } = "local-token-" + UserId;
		/// <summary>Names of the user's friends who don't play yet (FB_STANDIN_INVITABLE_FRIENDS, comma-separated).</summary>
		public static string[] InvitableFriends { get; set; } = (Environment.GetEnvironmentVariable("FB_STANDIN_INVITABLE_FRIENDS") ?? "Anne Bonny,Mary Read").Split(',', StringSplitOptions.RemoveEmptyEntries);
		/// <summary>Ids of the user's friends who play (FB_STANDIN_PLAYING_FRIENDS, comma-separated; none by default).</summary>
		public static string[] PlayingFriends { get; set; } = (Environment.GetEnvironmentVariable("FB_STANDIN_PLAYING_FRIENDS") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
	}

	public static class FacebookSettings
	{
		/// <summary>
		/// There is one fixed id, so SelectedAppIndex can only be 0; the SDK reads its app ids from
		/// the Facebook settings set up in the editor.
		/// </summary>
		public static string[] AppIds = { "local-app" };
		public static int SelectedAppIndex { get; set; }
		public static string AppId => AppIds[SelectedAppIndex];
	}

	public class AccessToken
	{
		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions != null ? permissions.ToList() : new List<string>();
		}

		public static AccessToken CurrentAccessToken { get; set; }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		public string ToJson() => Json.Serialize(ToDictionary());

		internal Dictionary<string, object> ToDictionary() => new Dictionary<string, object>
		{
			{ "user_id", UserId },
			{ "access_token", TokenString },
			{ "expiration_timestamp", new DateTimeOffset(ExpirationTime).ToUnixTimeSeconds().ToString() },
			{ "permissions", string.Join(",", Permissions) }
		};

		internal static AccessToken FromDictionary(IDictionary<string, object> d)
		{
			object token, user, expires, permissions;
			if (d == null || !d.TryGetValue("access_token", out token) || !d.TryGetValue("user_id", out user) || token == null || user == null)
			{
				return null;
			}
			long seconds;
			DateTime expiry = d.TryGetValue("expiration_timestamp", out expires) && long.TryParse(Convert.ToString(expires), out seconds)
				? DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime : DateTime.Now.AddDays(60);
			IEnumerable<string> list = !d.TryGetValue("permissions", out permissions) || permissions == null ? null
				: permissions is string s ? s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				: ((IEnumerable<object>)permissions).Select(p => Convert.ToString(p));
			return new AccessToken(token.ToString(), user.ToString(), expiry, list);
		}
	}

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IGraphResult : IResult { }
	public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }
	public interface IShareResult : IResult { string PostId { get; } }
	public interface IPayResult : IResult { long ErrorCode { get; } }

	public class ResultContainer
	{
		public ResultContainer(IDictionary<string, object> dictionary)
		{
			ResultDictionary = dictionary;
			RawResult = Json.Serialize(dictionary);
		}

		public string RawResult { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
	}

	public abstract class ResultBase : IResult
	{
		protected ResultBase(ResultContainer container)
		{
			RawResult = container.RawResult;
			ResultDictionary = container.ResultDictionary;
			Error = Get("error") as string;
			Cancelled = Get("cancelled") is bool b && b;
		}

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }

		protected object Get(string key)
		{
			object value;
			return ResultDictionary != null && ResultDictionary.TryGetValue(key, out value) ? value : null;
		}
	}

	public class LoginResult : ResultBase, ILoginResult
	{
		public LoginResult(ResultContainer container) : base(container) => AccessToken = AccessToken.FromDictionary(ResultDictionary);

		public AccessToken AccessToken { get; private set; }
	}

	public class GraphResult : ResultBase, IGraphResult
	{
		public GraphResult(ResultContainer container) : base(container) { }
	}

	public class AppRequestResult : ResultBase, IAppRequestResult
	{
		public AppRequestResult(ResultContainer container) : base(container) { }

		public string RequestID => Get("request") as string;
		public IEnumerable<string> To => Get("to") is IEnumerable<object> to ? to.Select(t => Convert.ToString(t)) : Enumerable.Empty<string>();
	}

	public class ShareResult : ResultBase, IShareResult
	{
		public ShareResult(ResultContainer container) : base(container) { }

		public string PostId => Get("postId") as string;
	}

	public class PayResult : ResultBase, IPayResult
	{
		public PayResult(ResultContainer container) : base(container) { }

		public long ErrorCode => Get("error_code") == null ? 0 : Convert.ToInt64(Get("error_code"));
	}

	/// <summary>Callbacks arrive on a later frame, as from the real SDK. Every call is logged.</summary>
	public static class FB
	{
		static int _nextId;

		static FB()
		{
			EngineHost.OnReset += () =>
			{
				IsInitialized = false;
				AccessToken.CurrentAccessToken = null;
			};
		}

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		static void Record(string call)
		{
			Debug.Log("[FB stand-in] " + call);
		}

		static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
		{
			if (callback != null)
			{
				EngineHost.Post(() => callback(result));
			}
		}

		static string NextId() => FacebookStandInSettings.UserId + "_" + (++_nextId);

		public static void Init(string appId, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false, bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US", HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
		{
			Record("Init " + appId);
			IsInitialized = true;
			if (onInitComplete != null)
			{
				EngineHost.Post(() => onInitComplete());
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn("LogInWithReadPermissions", permissions, callback);
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn("LogInWithPublishPermissions", permissions, callback);

		/// <summary>Signs in the local user with every permission asked for so far.</summary>
		static void LogIn(string call, IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			var asked = permissions != null ? permissions.ToList() : new List<string>();
			Record(call + " " + string.Join(",", asked));
			var held = AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.Permissions : Enumerable.Empty<string>();
			// No login dialog appears: sign-in always succeeds and grants every permission asked
			// for, whereas the SDK lets the user cancel or decline permissions.
			AccessToken.CurrentAccessToken = new AccessToken(FacebookStandInSettings.Token, FacebookStandInSettings.UserId, DateTime.Now.AddDays(60), held.Union(asked));
			Answer(callback, (ILoginResult)new LoginResult(new ResultContainer(AccessToken.CurrentAccessToken.ToDictionary())));
		}

		public static void LogOut()
		{
			Record("LogOut");
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>Graph queries on "me" answer the local user with the playing and invitable friends from the settings; others answer success.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Record("API " + method + " " + query);
			var parts = (query ?? string.Empty).TrimStart('/').Split(new[] { '?' }, 2);
			var path = parts[0];
			var token = AccessToken.CurrentAccessToken;
			var permissions = new Dictionary<string, object>
			{
				{ "data", (token != null ? token.Permissions : Enumerable.Empty<string>())
					.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList() }
			};
			Dictionary<string, object> answer;
			if (path == "me/permissions" && method == HttpMethod.GET)
			{
				answer = permissions;
			}
			else if (path == "me" && method == HttpMethod.GET)
			{
				answer = Me(FieldsOf(parts.Length > 1 ? parts[1] : string.Empty), permissions);
			}
			else
			{
				// Any other path or method, writes included, answers success with a made-up id and
				// changes nothing; the SDK sends the query to the Graph API and returns its real
				// data or error.
				answer = new Dictionary<string, object> { { "success", true }, { "id", NextId() } };
			}
			Answer(callback, (IGraphResult)new GraphResult(new ResultContainer(answer)));
		}

		static Dictionary<string, object> Me(List<string> fields, Dictionary<string, object> permissions)
		{
			string name = FacebookStandInSettings.UserName, id = FacebookStandInSettings.UserId;
			int space = name.IndexOf(' ');
			var picture = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "is_silhouette", true }, { "url", string.Empty } } } };
			// Every value is fixed or built from the settings: a silhouette picture with an empty
			// url, friend names of the form "Friend" plus id, invitable ids built from the user id
			// and index, and USD at fixed rates. Graph returns the user's real profile, friends
			// and currency.
			var all = new Dictionary<string, object>
			{
				{ "id", id },
				{ "name", name },
				{ "first_name", space > 0 ? name.Substring(0, space) : name },
				{ "last_name", space > 0 ? name.Substring(space + 1) : string.Empty },
				{ "third_party_id", "tp-" + id },
				{ "token_for_business", "tfb-" + id },
				{ "picture", picture },
				{ "permissions", permissions },
				{ "friends", new Dictionary<string, object> { { "data", FacebookStandInSettings.PlayingFriends.Select(f => (object)new Dictionary<string, object> { { "id", f.Trim() }, { "name", "Friend " + f.Trim() }, { "picture", picture } }).ToList() } } },
				{ "invitable_friends", new Dictionary<string, object> { { "data", FacebookStandInSettings.InvitableFriends.Select((n, i) => (object)new Dictionary<string, object> { { "id", "invitable-" + id + "-" + i }, { "name", n.Trim() } }).ToList() } } },
				{ "currency", new Dictionary<string, object> { { "user_currency", "USD" }, { "currency_exchange", 10.0 }, { "currency_exchange_inverse", 0.1 }, { "usd_exchange", 1.0 }, { "usd_exchange_inverse", 1.0 } } }
			};
			// As with Graph, id always comes back and name comes back only when no fields are
			// named. Modifiers such as limit(5) and nested fields are ignored here, so every
			// playing friend is returned. Unknown fields are dropped silently, where Graph answers
			// an error.
			return all.Where(p => p.Key == "id" || fields.Count == 0 && p.Key == "name" || fields.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
		}

		/// <summary>Top-level names of "fields=a,b.limit(5).fields(c,d),e".</summary>
		static List<string> FieldsOf(string queryString)
		{
			var result = new List<string>();
			foreach (var pair in queryString.Split('&').Where(p => p.StartsWith("fields=")))
			{
				int depth = 0, start = 7;
				var s = pair + ",";
				for (int i = 7; i < s.Length; i++)
				{
					depth += s[i] == '(' ? 1 : s[i] == ')' ? -1 : 0;
					if (s[i] == ',' && depth == 0)
					{
						result.Add(s.Substring(start, i - start).Split('.', '(')[0]);
						start = i + 1;
					}
				}
			}
			return result;
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Record("AppRequest " + actionType + " " + objectId + " " + message);
			AnswerRequest(to, callback);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Record("AppRequest " + message);
			AnswerRequest(to, callback);
		}

		static void AnswerRequest(IEnumerable<string> to, FacebookDelegate<IAppRequestResult> callback)
		{
			// Neither AppRequest overload shows a dialog or can be cancelled: the recipients are
			// echoed from the to argument, or empty when it is null, while the SDK reports whom
			// the user actually picked.
			var result = new Dictionary<string, object> { { "request", NextId() }, { "to", (to ?? Enumerable.Empty<string>()).Cast<object>().ToList() } };
			Answer(callback, (IAppRequestResult)new AppRequestResult(new ResultContainer(result)));
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Record("FeedShare " + toId + " " + link + " " + linkName);
			// Always succeeds with a made-up post id and posts nothing; the SDK shows a share
			// dialog that the user may cancel.
			Answer(callback, (IShareResult)new ShareResult(new ResultContainer(new Dictionary<string, object> { { "postId", NextId() } })));
		}

		/// <summary>
		/// Both event calls only log and drop their parameters; the SDK sends them to Facebook's
		/// analytics.
		/// </summary>
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) => Record("LogAppEvent " + logEvent + " " + valueToSum);
		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) => Record("LogPurchase " + logPurchase + " " + currency);

		public static class Canvas
		{
			/// <summary>No store here: every payment answers cancelled by the user.</summary>
			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
			{
				Record("Canvas.Pay " + product + " x" + quantity);
				var result = new Dictionary<string, object> { { "error", "User canceled the payment" }, { "error_code", 1383010L }, { "cancelled", true } };
				Answer(callback, (IPayResult)new PayResult(new ResultContainer(result)));
			}
		}
	}
}
