// Stand-in for the Unity engine: a particle system setting.

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local,
        World,
    }
}
