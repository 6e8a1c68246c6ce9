// Stand-in for the Unity engine: a UI layout setting (no layout is run).

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
    }
}
