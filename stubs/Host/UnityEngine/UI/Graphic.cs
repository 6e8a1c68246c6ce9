// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; }
        public RectTransform rectTransform { get; set; }
        public bool raycastTarget { get; set; }
    }
}
