// Stand-in for the Unity engine: a particle system that draws nothing. It keeps what is set on it;
// its modules, like Unity's, are handles that write through to the system they came from.

namespace UnityEngine
{
    /// <summary>
    /// Keeps all of a particle system's settings in one Settings object. Each module property
    /// builds a fresh struct handle on this system, so writing through a module changes the
    /// system's Settings at once, and a later handle reads the same values. Play and Stop only set
    /// a playing flag, on this system alone or, with children, on every ParticleSystem that
    /// GetComponentsInChildren finds under it. No particles are ever simulated or drawn.
    /// </summary>
    public class ParticleSystem : Component
    {
        /// <summary>Everything the modules hold; copied with the object.</summary>
        [Serializable]
        internal class Settings
        {
            public MinMaxCurve startSize = 1f;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;
            public MinMaxGradient startColor = Color.white;
            public bool loop = true;
            public float duration = 5f;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public bool playOnAwake = true;
            public float gravityModifier;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public bool shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float shapeRadius = 1f;
            public SkinnedMeshRenderer shapeSkinnedMeshRenderer;
            public bool colorOverLifetimeEnabled;
            public MinMaxGradient colorOverLifetime = Color.white;
            public bool sizeOverLifetimeEnabled;
            public MinMaxCurve sizeOverLifetime = 1f;
            public bool sheetEnabled;
            public ParticleSystemAnimationMode sheetMode;
            public int sheetTilesX = 1;
            public int sheetTilesY = 1;
            public ParticleSystemAnimationType sheetAnimation;
            public ParticleSystemAnimationRowMode sheetRowMode;
            public MinMaxCurve sheetFrameOverTime = 0f;
            public int sheetCycleCount = 1;
        }

        internal Settings settings = new Settings();
        bool playing = true;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(this);

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.playing = true;
            }
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        /// <summary>
        /// Unlike Unity, where StopEmittingAndClear also removes the particles already alive, this
        /// stub ignores stopBehavior: both values only clear the playing flag.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.playing = false;
            }
        }

        /// <summary>
        /// An empty body: unlike Unity, which spawns count particles with the overrides in
        /// emitParams, this stub emits nothing and ignores both arguments.
        /// </summary>
        public void Emit(EmitParams emitParams, int count)
        {
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startSize { get => system.settings.startSize; set => system.settings.startSize = value; }
            public MinMaxCurve startLifetime { get => system.settings.startLifetime; set => system.settings.startLifetime = value; }
            public MinMaxCurve startSpeed { get => system.settings.startSpeed; set => system.settings.startSpeed = value; }
            public MinMaxGradient startColor { get => system.settings.startColor; set => system.settings.startColor = value; }
            public bool loop { get => system.settings.loop; set => system.settings.loop = value; }
            public float duration { get => system.settings.duration; set => system.settings.duration = value; }
            public int maxParticles { get => system.settings.maxParticles; set => system.settings.maxParticles = value; }
            public bool playOnAwake { get => system.settings.playOnAwake; set => system.settings.playOnAwake = value; }
            public float gravityModifier { get => system.settings.gravityModifier; set => system.settings.gravityModifier = value; }

            public ParticleSystemSimulationSpace simulationSpace
            {
                get => system.settings.simulationSpace;
                set => system.settings.simulationSpace = value;
            }

            public ParticleSystemScalingMode scalingMode
            {
                get => system.settings.scalingMode;
                set => system.settings.scalingMode = value;
            }

            public float startSizeMultiplier
            {
                get => system.settings.startSize.multiplier;
                set => system.settings.startSize.multiplier = value;
            }

            public float startSpeedMultiplier
            {
                get => system.settings.startSpeed.multiplier;
                set => system.settings.startSpeed.multiplier = value;
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get => system.settings.emissionEnabled; set => system.settings.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => system.settings.rateOverTime; set => system.settings.rateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get => system.settings.shapeEnabled; set => system.settings.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => system.settings.shapeType; set => system.settings.shapeType = value; }
            public float radius { get => system.settings.shapeRadius; set => system.settings.shapeRadius = value; }

            public SkinnedMeshRenderer skinnedMeshRenderer
            {
                get => system.settings.shapeSkinnedMeshRenderer;
                set => system.settings.shapeSkinnedMeshRenderer = value;
            }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get => system.settings.colorOverLifetimeEnabled; set => system.settings.colorOverLifetimeEnabled = value; }
            public MinMaxGradient color { get => system.settings.colorOverLifetime; set => system.settings.colorOverLifetime = value; }
        }

        public struct SizeOverLifetimeModule
        {
            readonly ParticleSystem system;

            internal SizeOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get => system.settings.sizeOverLifetimeEnabled; set => system.settings.sizeOverLifetimeEnabled = value; }
            public MinMaxCurve size { get => system.settings.sizeOverLifetime; set => system.settings.sizeOverLifetime = value; }
        }

        public struct TextureSheetAnimationModule
        {
            readonly ParticleSystem system;

            internal TextureSheetAnimationModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get => system.settings.sheetEnabled; set => system.settings.sheetEnabled = value; }
            public ParticleSystemAnimationMode mode { get => system.settings.sheetMode; set => system.settings.sheetMode = value; }
            public int numTilesX { get => system.settings.sheetTilesX; set => system.settings.sheetTilesX = value; }
            public int numTilesY { get => system.settings.sheetTilesY; set => system.settings.sheetTilesY = value; }
            public ParticleSystemAnimationType animation { get => system.settings.sheetAnimation; set => system.settings.sheetAnimation = value; }
            public ParticleSystemAnimationRowMode rowMode { get => system.settings.sheetRowMode; set => system.settings.sheetRowMode = value; }
            public MinMaxCurve frameOverTime { get => system.settings.sheetFrameOverTime; set => system.settings.sheetFrameOverTime = value; }
            public int cycleCount { get => system.settings.sheetCycleCount; set => system.settings.sheetCycleCount = value; }
        }

        /// <summary>A value given as one constant, two constants (a random pick between), or a curve times a multiplier.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public AnimationCurve curve { get; set; }
            public float curveMultiplier { get; set; }

            public MinMaxCurve(float constant)
            {
                constantMin = constant;
                constantMax = constant;
                curve = null;
                curveMultiplier = 1f;
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
                curve = null;
                curveMultiplier = 1f;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                constantMin = 0f;
                constantMax = 0f;
                this.curve = curve;
                curveMultiplier = multiplier;
            }

            public float constant
            {
                get => constantMax;
                set
                {
                    constantMin = value;
                    constantMax = value;
                }
            }

            /// <summary>The curve's multiplier, or the upper constant; setting it scales the constants in proportion.</summary>
            internal float multiplier
            {
                get => curve != null ? curveMultiplier : constantMax;
                set
                {
                    if (curve != null)
                    {
                        curveMultiplier = value;
                    }
                    else if (constantMax != 0f)
                    {
                        constantMin *= value / constantMax;
                        constantMax = value;
                    }
                    else
                    {
                        constant = value;
                    }
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A colour given as one colour or a gradient.</summary>
        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;

            public MinMaxGradient(Color color)
            {
                this.color = color;
                gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                color = Color.white;
                this.gradient = gradient;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct EmitParams
        {
            public Vector3 position;
            public Vector3 velocity;
            public bool applyShapeToPosition;
            public float startSize;
        }
    }
}
