// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public class Ichiraku
    {
        public class KizunaTier
        {
            public static void Assign(ItemDef p0) { }
        }
    }
}
