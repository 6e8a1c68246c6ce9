// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text;
        public Font font;
        public int fontSize;
        public float characterSize;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public FontStyle fontStyle;
        public Color color;
    }
}
