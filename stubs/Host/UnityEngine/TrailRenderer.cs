// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public float time { get; set; }
        public float widthMultiplier { get; set; }
        public AnimationCurve widthCurve;
        public bool emitting { get; set; }
    }
}
