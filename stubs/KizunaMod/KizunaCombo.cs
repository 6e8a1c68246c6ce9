// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public class KizunaCombo
    {
        public float this[string p0] { get { return default; } set { } }
        public float radius;
        public float duration;
    }
}
