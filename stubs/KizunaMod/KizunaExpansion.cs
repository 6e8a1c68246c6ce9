// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public class KizunaExpansion
    {
        public static object def;
    }
}
