// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public Bounds bounds { get; set; }
        public bool receiveShadows { get; set; }
        public bool enabled { get; set; }
        public void GetPropertyBlock(MaterialPropertyBlock p0) { }
        public void SetPropertyBlock(MaterialPropertyBlock p0) { }
        public Material[] sharedMaterials { get; set; }
    }
}
