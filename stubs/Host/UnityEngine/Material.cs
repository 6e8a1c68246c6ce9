// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Material : Object
    {
        public void SetFloat(string p0, float p1) { }
        public void SetColor(string p0, Color p1) { }
        public Material(Material p0) { }
        public Material(Shader shader) { }
        public bool HasProperty(string p0) { return default; }
        public bool HasProperty(int p0) { return default; }
        public void SetTexture(string p0, Texture p1) { }
        public Color GetColor(int p0) { return default; }
        public Color GetColor(string p0) { return default; }
        public Vector2 GetTextureScale(int p0) { return default; }
        public Vector2 GetTextureOffset(int p0) { return default; }
        public Texture mainTexture { get; set; }
        public void EnableKeyword(string p0) { }
        public Shader shader { get; set; }
        public Material() { }
        public void SetVector(string p0, Vector4 p1) { }
        public int renderQueue { get; set; }
        public float GetFloat(int p0) { return default; }
    }
}
