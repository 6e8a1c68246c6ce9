// Stand-in for the Unity engine: not the real code; it holds only the members this plug-in calls.

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Stop(bool p0, ParticleSystemStopBehavior p1) { }
        public MainModule main { get; set; }
        public EmissionModule emission { get; set; }
        public ShapeModule shape { get; set; }
        public ColorOverLifetimeModule colorOverLifetime;
        public void Play() { }
        public void Stop(bool p0) { }
        public SizeOverLifetimeModule sizeOverLifetime;
        public void Emit(EmitParams p0, int p1) { }
        public TextureSheetAnimationModule textureSheetAnimation;
        public void Play(bool p0) { }
        public struct MainModule
        {
            public MinMaxCurve startSize { get; set; }
            public MinMaxGradient startColor { get; set; }
            public bool loop { get; set; }
            public float duration { get; set; }
            public int maxParticles { get; set; }
            public MinMaxCurve startLifetime { get; set; }
            public MinMaxCurve startSpeed { get; set; }
            public ParticleSystemSimulationSpace simulationSpace { get; set; }
            public bool playOnAwake { get; set; }
            public float gravityModifier;
            public ParticleSystemScalingMode scalingMode { get; set; }
            public float startSizeMultiplier;
            public float startSpeedMultiplier;
        }
        public struct MinMaxCurve
        {
            public MinMaxCurve(float p0, float p1) { }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public MinMaxCurve(float p0) { }
            public MinMaxCurve(float multiplier, AnimationCurve curve) { }
            public static implicit operator MinMaxCurve(float constant) { return default; }
        }
        public struct EmitParams
        {
            public Vector3 position;
            public Vector3 velocity;
            public bool applyShapeToPosition;
            public float startSize;
        }
        public struct ColorOverLifetimeModule
        {
            public Gradient color;
            public bool enabled;
        }
        public struct ShapeModule
        {
            public bool enabled;
            public ParticleSystemShapeType shapeType;
            public float radius;
            public SkinnedMeshRenderer skinnedMeshRenderer;
        }
        public struct TextureSheetAnimationModule
        {
            public bool enabled;
            public ParticleSystemAnimationMode mode;
            public int numTilesX;
            public int numTilesY;
            public ParticleSystemAnimationType animation;
            public ParticleSystemAnimationRowMode rowMode;
            public object frameOverTime;
            public int cycleCount;
        }
        public struct EmissionModule
        {
            public float rateOverTime;
            public bool enabled;
        }
        public struct SizeOverLifetimeModule
        {
            public bool enabled;
            public object size;
        }
        public struct MinMaxGradient
        {
            public static implicit operator MinMaxGradient(Color color) { return default; }
            public Color color;
        }
    }
}
