using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GarviZoTranslator
{
	/// <summary>
	/// Holds the texts of the language in use, read from Resources/Languages/&lt;language&gt;
	/// (key=value lines, "\n" for a line break). The chosen language is saved in
	/// Application.persistentDataPath and used again by the next Init.
	/// </summary>
	public static class Translator
	{
		public static string usedLanguage = "English";

		static Dictionary<string, string> texts = new Dictionary<string, string>();
		static List<TextTranslator> translators = new List<TextTranslator>();

		/// <summary>
		/// Loads the saved language, else English.
		/// </summary>
		public static void Init()
		{
			string language = "English";
			string path = SavePath();
			if (System.IO.File.Exists(path))
			{
				string saved = System.IO.File.ReadAllText(path).Trim();
				if (saved.Length > 0)
				{
					language = saved;
				}
			}
			Load(language);
		}

		/// <summary>
		/// Switches to the language, saves it and refreshes every live TextTranslator.
		/// </summary>
		public static void UseLanguage(string language)
		{
			Load(language);
			System.IO.File.WriteAllText(SavePath(), language);
			foreach (TextTranslator tt in translators.ToArray())
			{
				if (tt == null)
				{
					translators.Remove(tt);
					continue;
				}
				tt.Refresh();
			}
		}

		/// <summary>
		/// The text for the key in the language in use; the key itself when it has none.
		/// </summary>
		public static string Translate(string key)
		{
			string text;
			return texts.TryGetValue(key, out text) ? text : key;
		}

		internal static void Register(TextTranslator tt)
		{
			if (!translators.Contains(tt))
			{
				translators.Add(tt);
			}
		}

		internal static void Unregister(TextTranslator tt)
		{
			translators.Remove(tt);
		}

		static void Load(string language)
		{
			usedLanguage = language;
			texts = new Dictionary<string, string>();
			foreach (string line in IxlaVel.Gaming.Engine.IO.File.ReadRecordsFromResources("Languages/" + language))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
				{
					texts[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
				}
			}
		}

		static string SavePath()
		{
			return Path.Combine(Application.persistentDataPath, "Language.txt");
		}
	}
}
