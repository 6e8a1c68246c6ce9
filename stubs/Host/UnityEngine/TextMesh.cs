// Stand-in for the Unity engine: 3D text (drawn by the MeshRenderer that comes with it; keeps its settings).

namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize;
        public float characterSize = 1f;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public FontStyle fontStyle;
        public Color color = Color.white;
    }
}
