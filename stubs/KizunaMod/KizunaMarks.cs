// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public static class KizunaMarks
    {
        public static void Mark(OverlapAttack p0, object p1) { }
        public static object enton;
        public static void Mark(BlastAttack p0, object p1) { }
        public static object longStun;
    }
}
