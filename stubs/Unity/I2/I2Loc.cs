// Stand-in for I2 Localization (I2.Loc): the current language and term lookup in an in-memory table.
using System;
using System.Collections.Generic;

namespace I2.Loc
{
	public delegate void OnLocalizeCallback();

	public static class LocalizationManager
	{
		/// <summary>Known languages: English name to code.</summary>
		static readonly Dictionary<string, string> Languages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "English", "en" },
			{ "Spanish", "es" }
		};
		/// <summary>Translations: language name, then term.</summary>
		static readonly Dictionary<string, Dictionary<string, string>> Terms = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
		static string _currentLanguage = "English";

		// A new start begins in English, as a new process would.
		static LocalizationManager() { UnityEngine.EngineHost.OnReset += () => _currentLanguage = "English"; }

		public static event OnLocalizeCallback OnLocalizeEvent;

		public static bool IsRight2Left { get; set; }

		/// <summary>Setting a different language raises OnLocalizeEvent.</summary>
		public static string CurrentLanguage
		{
			get { return _currentLanguage; }
			set { SetLanguageAndCode(value, GetLanguageCode(value)); }
		}

		public static string GetLanguageCode(string language)
		{
			string code;
			return language != null && Languages.TryGetValue(language, out code) ? code : string.Empty;
		}

		/// <summary>The known language matching a name or a code, or "" when none does.</summary>
		public static string GetSupportedLanguage(string language)
		{
			if (string.IsNullOrEmpty(language))
			{
				return string.Empty;
			}
			foreach (var pair in Languages)
			{
				if (string.Equals(pair.Key, language, StringComparison.OrdinalIgnoreCase) || string.Equals(pair.Value, language, StringComparison.OrdinalIgnoreCase))
				{
					return pair.Key;
				}
			}
			return string.Empty;
		}

		public static void SetLanguageAndCode(string languageName, string languageCode, bool removeRegionCode = true, bool force = false)
		{
			if (string.IsNullOrEmpty(languageName) || (!force && languageName == _currentLanguage))
			{
				return;
			}
			_currentLanguage = languageName;
			if (!string.IsNullOrEmpty(languageCode) && !Languages.ContainsKey(languageName))
			{
				Languages[languageName] = languageCode;
			}
			string code = GetLanguageCode(languageName);
			IsRight2Left = code.StartsWith("ar") || code.StartsWith("he") || code.StartsWith("fa") || code.StartsWith("ur");
			var handler = OnLocalizeEvent;
			if (handler != null)
			{
				handler();
			}
		}

		/// <summary>The term in the current language; a term with no translation loaded reads as itself.</summary>
		public static string GetTermTranslation(string term)
		{
			Dictionary<string, string> table;
			string text;
			if (term != null && Terms.TryGetValue(_currentLanguage, out table) && table.TryGetValue(term, out text))
			{
				return text;
			}
			return term;
		}
	}

	public static class ScriptLocalization
	{
		public static string Get(string term) => LocalizationManager.GetTermTranslation(term);
	}
}
