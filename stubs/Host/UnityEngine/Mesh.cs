// Stand-in for the Unity engine: a mesh that keeps its data; RecalculateBounds is real, nothing is drawn.

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Mesh()
        {
        }

        /// <summary>
        /// Unity's getter returns a copy; this returns the stored array, so edits change the mesh.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Bounds bounds { get; set; }
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public bool isReadable = true;

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            var box = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 vertex in vertices)
            {
                box.Encapsulate(vertex);
            }
            bounds = box;
        }

        public void RecalculateNormals()
        {
        }

        public void MarkDynamic()
        {
        }
    }
}
