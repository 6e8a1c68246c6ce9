// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        public Texture2D(int p0, int p1, TextureFormat p2, bool p3) { }
        public TextureWrapMode wrapMode;
        public void Apply() { }
        public static Texture whiteTexture;
        public void SetPixels32(Color32[] p0) { }
        public void SetPixel(int p0, int p1, Color p2) { }
        public void SetPixels(Color[] p0) { }
    }
}
