// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public static class KizunaBossCinematic
    {
        public static void Stop(CharacterBody p0) { }
        public static void Play(CharacterBody p0, object p1, float p2) { }
        public class Kind
        {
            public static object Burst;
            public static object Awakening;
            public static object Arrival;
        }
    }
}
