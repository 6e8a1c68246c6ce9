// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public static class KizunaGifts
    {
        public static bool IsPerson(CharacterBody p0) { return default; }
        public static IEnumerable<CharacterBody> Receivers(CharacterBody p0, float p1) { return default; }
        public static void Give(CharacterBody p0, CharacterBody p1, float p2) { }
        public static IEnumerable<CharacterBody> Givers(string p0) { return default; }
        public static bool Receives(CharacterBody p0, CharacterBody p1) { return default; }
    }
}
