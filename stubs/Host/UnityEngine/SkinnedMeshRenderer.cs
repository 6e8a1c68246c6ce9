// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen { get; set; }
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; }
        public void GetPropertyBlock(MaterialPropertyBlock p0) { }
        public void SetPropertyBlock(MaterialPropertyBlock p0) { }
        public bool forceRenderingOff;
    }
}
