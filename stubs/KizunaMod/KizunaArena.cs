// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public class KizunaArena : MonoBehaviour
    {
        public static KizunaArena current { get; set; }
        public Vector3[] heads;
        public Vector3[] clearings;
        public Vector3 center;
        public object Tremble(float p0) { return default; }
        public Vector3[] Stations;
        public void Throw(CharacterBody p0, Vector3 p1) { }
        public void MoveDuel(Vector3 p0) { }
        public bool OnFloor(Vector3 p0, float p1) { return default; }
        public Vector3[] hands;
        public Vector3 lip;
        public float lipHalfWidth;
        public float radius;
    }
}
