// Stand-in for the Unity engine: a capsule collider along one local axis (direction 0 = x, 1 = y, 2 = z).

namespace UnityEngine
{
    /// <summary>
    /// Center, radius, height and direction are plain fields here, whereas Unity's CapsuleCollider
    /// exposes them as properties.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override PhysicsShape Shape()
        {
            Vector3 scale = transform.lossyScale;
            int axis = Mathf.Clamp(direction, 0, 2);
            float along = Mathf.Abs(scale[axis]);
            float across = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (i != axis)
                {
                    across = Mathf.Max(across, Mathf.Abs(scale[i]));
                }
            }
            float worldRadius = radius * across;
            float halfSegment = Mathf.Max(0f, height * along * 0.5f - worldRadius);
            Vector3 unit = Vector3.zero;
            unit[axis] = 1f;
            Vector3 middle = transform.TransformPoint(center);
            Vector3 axisWorld = transform.rotation * unit;
            return PhysicsShape.Capsule(middle - axisWorld * halfSegment, middle + axisWorld * halfSegment, worldRadius);
        }
    }
}
