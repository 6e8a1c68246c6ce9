// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Gradient
    {
        public Gradient() { }
        public void SetKeys(GradientColorKey[] p0, GradientAlphaKey[] p1) { }
        public Gradient gradient;
        public GradientAlphaKey[] alphaKeys;
    }
}
