// Stand-in for the R2API modding library: not the real code. Keeps a plug-in's token texts per language, for
// the game's language (RoR2.Language) to read.

namespace R2API
{
    public static class LanguageAPI
    {
        /// <summary>The texts given without a language, used for any language that has none of its own.</summary>
        internal const string Generic = "generic";

        // language -> token -> text
        internal static readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

        public static void Add(string key, string value)
        {
            Add(key, value, Generic);
        }

        public static void Add(string key, string value, string language)
        {
            if (!texts.TryGetValue(language, out Dictionary<string, string> tokens))
                texts[language] = tokens = new Dictionary<string, string>();
            tokens[key] = value;
        }
    }
}
