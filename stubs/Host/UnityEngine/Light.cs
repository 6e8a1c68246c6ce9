// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; }
        public float range { get; set; }
        public Color color { get; set; }
    }
}
