// Replacement of the KizunaMod framework, written from its callers in this plug-in: the expansion the
// framework's items belong to. None is made here, so the items appear in every run.

namespace KizunaMod
{
    public static class KizunaExpansion
    {
        public static object def;
    }
}
