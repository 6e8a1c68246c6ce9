// Stand-in for the Unity engine: a trail renderer (draws nothing; keeps its settings).

namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve = new AnimationCurve(new Keyframe(0f, 1f));
        public bool emitting { get; set; } = true;
    }
}
