// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public static class KizunaKit
    {
        public static bool Ready(CharacterBody p0, CharacterBody p1, string p2, float p3) { return default; }
        public static bool IsEcho(DamageInfo p0) { return default; }
    }
}
