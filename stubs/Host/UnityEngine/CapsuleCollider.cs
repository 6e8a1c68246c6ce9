// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public int direction;
        public Vector3 center;
        public float radius;
        public float height;
    }
}
