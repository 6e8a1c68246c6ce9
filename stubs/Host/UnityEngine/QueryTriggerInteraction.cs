// Stand-in for the Unity engine: whether a physics query finds trigger colliders (by default it does).

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide,
    }
}
