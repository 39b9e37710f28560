namespace IxlaVel.Gaming.Engine
{
	/// <summary>
	/// The engine's translator. The game's texts are translated by GarviZoTranslator, so this
	/// one hands its calls on to it.
	/// </summary>
	public static class Translator
	{
		public static void Init()
		{
			GarviZoTranslator.Translator.Init();
		}

		public static void UseLanguage(string language)
		{
			GarviZoTranslator.Translator.UseLanguage(language);
		}
	}
}
