// Stand-in for the Unity engine: the engine's built-in primitive shapes.

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere,
    }
}
