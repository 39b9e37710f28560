using UnityEngine;

namespace GarviZoTranslator
{
	/// <summary>
	/// Writes the text of key, in the language in use, into the TextMesh on this object. Each
	/// textToInsert[i] replaces textToReplace[i] in the text, or "{i}" where textToReplace has no
	/// such entry. An empty key leaves the TextMesh as it is; a key without text shows the key.
	/// </summary>
	public class TextTranslator : MonoBehaviour
	{
		public string key = string.Empty;
		public string[] textToInsert = new string[0];
		public string[] textToReplace = new string[0];

		void OnEnable()
		{
			Translator.Register(this);
			Refresh();
		}

		void Start()
		{
			Refresh();
		}

		void OnDestroy()
		{
			Translator.Unregister(this);
		}

		public void Refresh()
		{
			TextMesh textMesh = GetComponent<TextMesh>();
			if (textMesh == null || string.IsNullOrEmpty(key))
			{
				return;
			}
			string text = Translator.Translate(key);
			if (textToInsert != null)
			{
				for (int i = 0; i < textToInsert.Length; i++)
				{
					string placeholder = textToReplace != null && i < textToReplace.Length && !string.IsNullOrEmpty(textToReplace[i]) ? textToReplace[i] : "{" + i + "}";
					text = text.Replace(placeholder, textToInsert[i] ?? string.Empty);
				}
			}
			textMesh.text = text;
		}

		/// <summary>
		/// Refreshes with insert as the only inserted value ("{0}"), kept for later refreshes.
		/// </summary>
		public void Refresh(string insert)
		{
			textToInsert = new string[] { insert };
			Refresh();
		}
	}
}
