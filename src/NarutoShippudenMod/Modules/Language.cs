namespace NarutoShippudenMod.Modules
{
    // The plug-in's token texts, handed to the game through R2API's LanguageAPI.
    internal static class Language
    {
        /// <summary>The text of a token in the default language (English).</summary>
        public static void Add(string token, string text)
        {
            R2API.LanguageAPI.Add(token, text);
        }

        /// <summary>The text of a token in one language, by its code (e.g. "es-419", "es-ES").</summary>
        public static void Add(string token, string text, string language)
        {
            R2API.LanguageAPI.Add(token, text, language);
        }
    }
}
