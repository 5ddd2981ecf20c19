// Stand-in for the Unity engine (UnityEngine): WWW over real HTTP, async operations, Resources, AssetBundle, TextAsset.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Web;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		volatile bool m_Done;

		public bool isDone { get { return m_Done; } }

		internal void Complete() { m_Done = true; }
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class TextAsset : Object
	{
		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; set; }
		public override string ToString() { return text; }
	}

	// A blank bundle: its assets are what the host registered by name, else placeholders.
	public class AssetBundle : Object
	{
		public Object LoadAsset(string name, Type type) { return Resources.Load(name, type); }

		/// <summary>
		/// The request is already complete when returned, and LoadAsync below does the same, while
		/// Unity's asynchronous loads finish on a later frame.
		/// </summary>
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			var r = new AssetBundleRequest { asset = LoadAsset(name, type) };
			r.Complete();
			return r;
		}

		/// <summary>
		/// This method does nothing, while Unity releases the bundle here.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Resources
	{
		// Registered asset, or a cached blank placeholder of the asked type (a prefab-like GameObject for
		// GameObject and component types).
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (Engine.Resources.TryGetValue(path, out asset) && !Object.Dead(asset))
			{
				if (systemTypeInstance.IsInstanceOfType(asset))
				{
					return asset;
				}
				if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
				{
					return go.GetComponent(systemTypeInstance);
				}
				if (systemTypeInstance != typeof(Object))
				{
					return null;
				}
			}
			var key = path + "|" + systemTypeInstance.FullName;
			if (Engine.Resources.TryGetValue(key, out asset) && !Object.Dead(asset))
			{
				return asset;
			}
			// An unknown path yields a new placeholder, while Unity returns null for a resource it
			// cannot find.
			asset = Placeholder(path.Substring(path.LastIndexOf('/') + 1), systemTypeInstance);
			Engine.Resources[key] = asset;
			return asset;
		}

		static Object Placeholder(string name, Type type)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Engine.BuildingAsset++;
				var go = new GameObject(name);
				Engine.BuildingAsset--;
				return typeof(Component).IsAssignableFrom(type) ? go.AddComponent(type) : go;
			}
			var o = typeof(Texture2D).IsAssignableFrom(type) ? new Texture2D(2, 2) : type == typeof(Material) ? new Material((Shader)null) : (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest { asset = Load(path, type) };
			r.Complete();
			return r;
		}

		/// <summary>
		/// Nothing is unloaded, and the operation is complete at once.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}

	// Runs the request on a background task; isDone flips when the whole answer is in.
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Http = new HttpClient();
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes = new byte[0];

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			foreach (var h in headers ?? new Dictionary<string, string>())
			{
				if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
				{
					request.Content.Headers.Remove(h.Key);
					request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			System.Threading.Tasks.Task.Run(async () =>
			{
				try
				{
					using (var response = await s_Http.SendAsync(request, m_Cancel.Token))
					{
						m_Bytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode)
						{
							m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
				catch (Exception e)
				{
					m_Error = e is OperationCanceledException ? "Aborted" : e.GetBaseException().Message;
				}
				m_Done = true;
			});
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public AssetBundle assetBundle { get { return m_Done && m_Error == null ? new AssetBundle { name = url } : null; } }

		public void Dispose() { m_Cancel.Cancel(); }

		/// <summary>
		/// The version is ignored and nothing is cached, so every call downloads again.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		// Unity style: spaces become '+'.
		public static string EscapeURL(string s) { return HttpUtility.UrlEncode(s, Encoding.UTF8); }
	}
}
