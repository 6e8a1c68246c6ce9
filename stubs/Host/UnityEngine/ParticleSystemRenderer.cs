// Stand-in for the Unity engine: the renderer that comes with a particle system (draws nothing).

namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
        public float maxParticleSize = 0.5f;
        public ParticleSystemRenderMode renderMode;
    }
}
