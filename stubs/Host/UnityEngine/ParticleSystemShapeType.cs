// Stand-in for the Unity engine: the shapes a particle system emits from.

namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        Cone,
        Circle,
        SkinnedMeshRenderer,
    }
}
