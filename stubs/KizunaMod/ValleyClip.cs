// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public class ValleyClip
    {
        public ValleyClip(string p0, float p1, float p2, bool p3, float p4) { }
    }
}
