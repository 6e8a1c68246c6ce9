// Stand-in for the Unity engine: a light (lights nothing; keeps its settings).

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public Color color { get; set; } = Color.white;
    }
}
