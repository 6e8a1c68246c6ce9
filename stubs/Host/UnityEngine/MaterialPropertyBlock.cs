// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        public MaterialPropertyBlock() { }
        public void SetFloat(int p0, float p1) { }
        public void SetVector(int p0, Vector4 p1) { }
        public void SetColor(int p0, Color p1) { }
    }
}
