// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public static class Kizuna
    {
        public static List<CharacterBody> Partners(CharacterBody p0, string p1) { return default; }
        public static Vector3 Level(Vector3 p0, Vector3 p1) { return default; }
        public static void RegisterPart<T>(string p0, string p1) { }
        public static void Thread(CharacterBody p0, CharacterBody p1) { }
        public static GameObject Shared(string p0) { return default; }
        public static void On(string p0, object p1) { }
        public static Vector3 Ground(Vector3 p0, float p1, float p2) { return default; }
        public static bool Check(string p0, CharacterBody p1) { return default; }
        public static void Later(float p0, Delegate p1) { }
        public static void Publish(GameObject p0, string p1, Transform p2) { }
        public static void RegisterCharacter(string p0, object p1, GameObject p2) { }
        public static void RegisterCheck(string p0, object p1) { }
        public static void ShowWhile(BuffDef p0, object p1) { }
        public static object KuramaCloak;
        public static bool Is(CharacterBody p0, string p1) { return default; }
        public static void Raise(string p0, Signal p1) { }
        public static bool ArePartners(CharacterBody p0, CharacterBody p1) { return default; }
        public static void Raise(string p0, CharacterBody p1, Vector3 p2) { }
        public class Signal
        {
            public CharacterBody source;
            public Vector3 point;
            public CharacterBody other;
            public Signal() { }
        }
    }
}
