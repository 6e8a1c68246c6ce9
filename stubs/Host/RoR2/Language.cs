// Stand-in for the game (Risk of Rain 2): not the real code. Token -> text in the current language (English
// unless the host switches it), from the texts the content gave (R2API.LanguageAPI).

namespace RoR2
{
    public class Language
    {
        public const string english = "en";

        // language -> token -> text; "generic" holds the texts given for every language.
        private static Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The host may set it, e.g. to "es-419".</summary>
        public static string currentLanguageName { get; set; } = english;

        /// <summary>The text of the token in the current language, else the generic or English one, else the token itself.</summary>
        public static string GetString(string p0)
        {
            if (p0 == null)
                return null;
            foreach (string language in new[] { currentLanguageName, R2API.LanguageAPI.Generic, english })
                if (language != null && texts.TryGetValue(language, out Dictionary<string, string> tokens) && tokens.TryGetValue(p0, out string text))
                    return text;
            return p0;
        }

        /// <summary>The game takes the texts as it loads; they stay shared, so texts added later are read too.</summary>
        internal static void SetTexts(Dictionary<string, Dictionary<string, string>> languages)
        {
            texts = languages;
        }
    }
}
