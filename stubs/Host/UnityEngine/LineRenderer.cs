// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        public void SetPosition(int p0, Vector3 p1) { }
        public float widthMultiplier { get; set; }
        public bool useWorldSpace { get; set; }
        public int positionCount { get; set; }
        public int numCornerVertices { get; set; }
        public LineAlignment alignment { get; set; }
        public AnimationCurve widthCurve { get; set; }
        public int numCapVertices { get; set; }
        public LineTextureMode textureMode { get; set; }
        public bool loop;
    }
}
