// Stand-in for the R2API modding library: not the real code. Hands a plug-in's token texts to the game.

namespace R2API
{
    public static class LanguageAPI
    {
        public static void Add(string key, string value) { }
        public static void Add(string key, string value, string language) { }
    }
}
