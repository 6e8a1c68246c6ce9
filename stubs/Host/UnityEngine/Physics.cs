// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) { hitInfo = default; return default; }
        public static bool Raycast(Ray p0, out RaycastHit p1, float p2, LayerMask p3, QueryTriggerInteraction p4) { p1 = default; return default; }
        public static bool SphereCast(Vector3 p0, float p1, Vector3 p2, out RaycastHit p3, float p4, LayerMask p5, QueryTriggerInteraction p6) { p3 = default; return default; }
        public static Collider[] OverlapSphere(Vector3 p0, float p1, LayerMask p2, QueryTriggerInteraction p3) { return default; }
        public static bool Linecast(Vector3 p0, Vector3 p1, LayerMask p2, QueryTriggerInteraction p3) { return default; }
        public static RaycastHit[] RaycastAll(Ray p0, float p1, int p2, QueryTriggerInteraction p3) { return default; }
    }
}
