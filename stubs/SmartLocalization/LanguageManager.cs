// Stand-in for the SmartLocalization library (asset store): LanguageManager, the engine object that holds the
// texts of the current language, read from the Resources text asset "Localization/<code>" (key=value lines).
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager : MonoBehaviour
	{
		const string defaultLanguage = "en";

		static LanguageManager instance;

		readonly Dictionary<string, string> texts = new Dictionary<string, string>();
		bool anyLoaded;
		bool defaultTried;

		/// <summary>The one LanguageManager: found in the loaded scenes, else created on its own GameObject (kept across
		/// scene loads) with the English texts.</summary>
		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<LanguageManager>();
				}

				if (instance == null)
				{
					GameObject go = new GameObject("LanguageManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<LanguageManager>();
				}

				if (!instance.defaultTried)
				{
					instance.defaultTried = true;

					if (!instance.anyLoaded)
					{
						instance.ChangeLanguage(defaultLanguage);
					}
				}

				return instance;
			}
		}

		/// <summary>The text of the key in the current language; a key without text answers the key itself.</summary>
		public string GetTextValue(string key)
		{
			string value;

			if (key != null && texts.TryGetValue(key, out value))
			{
				return value;
			}

			return key;
		}

		/// <summary>Loads the texts of that language; a language without a text asset keeps the current texts.</summary>
		public void ChangeLanguage(string languageCode)
		{
			TextAsset asset = Resources.Load("Localization/" + languageCode) as TextAsset;

			if (asset == null)
			{
				Debug.LogError("LanguageManager.ChangeLanguage: no texts for language " + languageCode);
				return;
			}

			texts.Clear();

			foreach (string rawLine in asset.text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				int separator = line.IndexOf('=');

				if (line.Length == 0 || separator <= 0)
				{
					continue;
				}

				texts[line.Substring(0, separator)] = line.Substring(separator + 1).Replace("\\n", "\n");
			}

			anyLoaded = true;
		}

		/// <summary>The culture of the device language (Application.systemLanguage) when the game has its texts, else null.</summary>
		public SmartCultureInfo GetDeviceCultureIfSupported()
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.English:
					return new SmartCultureInfo("en", "English", "English", false);
				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
					return new SmartCultureInfo("zh-CHS", "Chinese (Simplified)", "中文(简体)", false);
				case SystemLanguage.ChineseTraditional:
					return new SmartCultureInfo("zh-CHT", "Chinese (Traditional)", "中文(繁體)", false);
				default:
					return null;
			}
		}
	}
}
