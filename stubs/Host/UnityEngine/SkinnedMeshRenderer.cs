// Stand-in for the Unity engine: a renderer of a skinned mesh and its bones (draws nothing).

namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen { get; set; }
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool forceRenderingOff;

        internal override Mesh DrawnMesh() => sharedMesh;
    }
}
