// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmitting,
        StopEmittingAndClear,
    }
}
