// Stand-in for the Unity engine: a UI image (draws nothing; keeps its sprite).

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }
}
