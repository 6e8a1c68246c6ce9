// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public static class KizunaValley
    {
        public static void Register(string p0, bool p1, Delegate p2) { }
    }
}
