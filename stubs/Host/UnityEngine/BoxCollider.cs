// Stand-in for the Unity engine: a box collider (center and size in the object's own space).

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override PhysicsShape Shape()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 half = Vector3.Scale(size, scale) * 0.5f;
            return PhysicsShape.Box(transform.TransformPoint(center), transform.rotation,
                new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z)));
        }
    }
}
