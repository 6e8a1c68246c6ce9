// Stand-in for the Unity engine: a collider. Colliders on active objects are what the Physics queries
// find; their shapes are placed in the world by their transform (position, rotation, lossyScale).

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public PhysicMaterial sharedMaterial;

        /// <summary>The world-space box around the shape.</summary>
        public Bounds bounds => Shape().Bounds();

        internal override void OnAttached()
        {
            Physics.colliders.Add(this);
        }

        internal override void OnDetached()
        {
            Physics.colliders.Remove(this);
        }

        /// <summary>The shape in world space.</summary>
        internal abstract PhysicsShape Shape();
    }
}
