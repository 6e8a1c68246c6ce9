// Stand-in for TextMesh Pro (a library the game ships): UI text (draws nothing; keeps its text and settings).

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public bool enableWordWrapping { get; set; } = true;
    }
}
