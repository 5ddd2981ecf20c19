// Stand-in for the Unity engine (UnityEngine): Application, Debug, SceneManager and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		static LogCallback s_LogCallback;
		static string s_PersistentDataPath;
		static string s_TemporaryCachePath;

		// Settable by the host.
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>
		/// Always the same fixed string, whatever runtime hosts the code, while Unity reports the
		/// engine version that is actually running.
		/// </summary>
		public static string unityVersion { get { return "5.6.0f3"; } }
		/// <summary>
		/// Fixed to false here, and isPlaying to true, whereas in Unity both depend on whether the
		/// code runs in the editor and in play mode.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static int loadedLevel { get; internal set; }

		// Defaults to a folder under the system temp dir; the host sets its own.
		public static string persistentDataPath
		{
			get { return Dir(ref s_PersistentDataPath, "persistent"); }
			set { s_PersistentDataPath = value; }
		}

		public static string temporaryCachePath
		{
			get { return Dir(ref s_TemporaryCachePath, "cache"); }
			set { s_TemporaryCachePath = value; }
		}

		static string Dir(ref string field, string leaf)
		{
			if (field == null)
			{
				field = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId, leaf);
			}
			Directory.CreateDirectory(field);
			return field;
		}

		// Receives every log line, as Unity's event does (lines logged on other threads arrive on the main thread).
		public static event LogCallback logMessageReceived;

		public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			s_LogCallback?.Invoke(condition, stackTrace, type);
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		public static void LoadLevel(int index) { Engine.RequestScene(index); }

		/// <summary>
		/// This stub only logs the address, while Unity hands the address to the system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		// Sets a flag the host reads; the host then sends OnApplicationQuit.
		public static void Quit() { EngineHost.QuitRequested = true; }

		internal static void ResetState()
		{
			s_LogCallback = null;
			logMessageReceived = null;
			loadedLevel = 0;
			targetFrameRate = -1;
		}
	}

	public static class Debug
	{
		static readonly object s_Lock = new object();

		public static void Log(object message) { Write(message, LogType.Log, null); }
		public static void LogWarning(object message) { Write(message, LogType.Warning, null); }
		public static void LogError(object message) { Write(message, LogType.Error, null); }
		/// <summary>
		/// The context argument is ignored here, while Unity uses it to point at that object in the
		/// editor.
		/// </summary>
		public static void LogError(object message, Object context) { Write(message, LogType.Error, null); }
		public static void LogException(Exception exception)
		{
			var trace = (exception.StackTrace ?? "").Split('\n');
			var kept = Array.FindAll(trace, l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_"));
			Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, string.Join("\n", kept));
		}

		static void Write(object message, LogType type, string stackTrace)
		{
			var text = message == null ? "Null" : message.ToString();
			lock (s_Lock)
			{
				var prefix = type == LogType.Log ? "" : "[" + type + "] ";
				Console.WriteLine(prefix + text);
				if (type == LogType.Exception && stackTrace != null)
				{
					Console.WriteLine(stackTrace);
				}
			}
			var main = Engine.MainThread;
			if (main != null && main != System.Threading.Thread.CurrentThread)
			{
				EngineHost.Post(() => Application.RaiseLog(text, stackTrace ?? "", type));
				return;
			}
			Application.RaiseLog(text, stackTrace ?? "", type);
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> s_Values;
		static string s_File;

		static Dictionary<string, object> Values
		{
			get
			{
				var file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				if (s_Values == null || s_File != file)
				{
					s_File = file;
					s_Values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : null;
					s_Values = s_Values ?? new Dictionary<string, object>();
				}
				return s_Values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Every change is written to the file at once, while Unity keeps changes in memory
			// until Save is called or the application quits.
			Save();
		}

		public static void SetInt(string key, int value) { Set(key, (long)value); }
		public static void SetFloat(string key, float value) { Set(key, (double)value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				Save();
			}
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			var values = Values;
			File.WriteAllText(s_File, JsonConvert.SerializeObject(values));
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.RequestScene(sceneBuildIndex); }
	}
}
