// Stand-in for the Unity engine: holds the mesh of an object.

namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
