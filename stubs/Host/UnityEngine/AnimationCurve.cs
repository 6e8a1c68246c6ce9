// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys) { }
        public static AnimationCurve Linear(float p0, float p1, float p2, float p3) { return default; }
    }
}
