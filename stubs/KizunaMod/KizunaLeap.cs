// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public class KizunaLeap
    {
        public float Duration;
        public Vector3 At(float p0) { return default; }
        public static KizunaLeap Plan(Vector3 p0, Vector3 p1, float p2, float p3, float p4, float p5) { return default; }
        public bool Falling(float p0) { return default; }
        public void Retarget(Vector3 p0) { }
        public Vector3 From;
        public Vector3 To;
    }
}
