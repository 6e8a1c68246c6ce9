// Stand-in for the Unity engine: a sphere collider, scaled by the largest axis of the object's scale.

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        internal override PhysicsShape Shape()
        {
            Vector3 scale = transform.lossyScale;
            float largest = Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            return PhysicsShape.Sphere(transform.TransformPoint(center), radius * largest);
        }
    }
}
