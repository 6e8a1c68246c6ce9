// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; }
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; }
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public Color color { get; set; }
        public bool enableWordWrapping { get; set; }
    }
}
