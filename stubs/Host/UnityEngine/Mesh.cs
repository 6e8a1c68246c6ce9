// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv;
        public Color[] colors;
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
        public Mesh() { }
        public int[] triangles;
        public Bounds bounds { get; set; }
        public void MarkDynamic() { }
        public Matrix4x4[] bindposes { get; set; }
        public bool isReadable;
    }
}
