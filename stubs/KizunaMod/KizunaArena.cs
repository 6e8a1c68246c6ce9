// Replacement of the KizunaMod framework, written from its callers in this plug-in: the arena of this
// stage's rival fight (a round floor around a pillar, with stations, statue heads and hands, a lip
// and clearings to move the duel to), or none.

namespace KizunaMod
{
    public class KizunaArena
    {
        /// <summary>The arena of this stage's rival fight, or null.</summary>
        public static KizunaArena current { get; set; }

        /// <summary>The pillar in the middle of the floor.</summary>
        public Vector3 center;
        public float radius;
        /// <summary>Stands he can leap up to.</summary>
        public Vector3[] Stations = new Vector3[0];
        public Vector3[] heads = new Vector3[0];
        public Vector3[] hands = new Vector3[0];
        /// <summary>Open ground away from the floor the duel can move to.</summary>
        public Vector3[] clearings = new Vector3[0];
        /// <summary>The floor's edge over the drop, and its half width.</summary>
        public Vector3 lip;
        public float lipHalfWidth;

        /// <summary>The rival whose fight this is; the arena goes with him.</summary>
        internal KizunaRivalBoss rival;

        private static bool hooked;

        /// <summary>A round arena about the point: four stations and four statues on its rim, a lip
        /// on its far side and one clearing beyond it. It becomes the current arena.</summary>
        public static KizunaArena Ring(Vector3 center, float radius, Vector3 forward)
        {
            if (!hooked)
            {
                hooked = true;
                Stage.onServerStageBegin += stage => current = null;
            }
            forward = Kizuna.Level(forward, Vector3.forward);
            var arena = new KizunaArena
            {
                center = center,
                radius = radius,
                Stations = new Vector3[4],
                heads = new Vector3[4],
                hands = new Vector3[4],
                lip = center + forward * radius,
                lipHalfWidth = radius * 0.25f,
                clearings = new[] { center + forward * (radius * 2.5f) },
            };
            for (int i = 0; i < 4; i++)
            {
                Vector3 station = Quaternion.AngleAxis(45f + 90f * i, Vector3.up) * forward;
                Vector3 statue = Quaternion.AngleAxis(90f * i, Vector3.up) * forward;
                arena.Stations[i] = center + station * (radius * 0.8f) + Vector3.up * 6f;
                arena.heads[i] = center + statue * (radius * 1.1f) + Vector3.up * 20f;
                arena.hands[i] = center + statue * (radius * 0.9f) + Vector3.up * 8f;
            }
            current = arena;
            return arena;
        }

        /// <summary>On the floor: within its rim (plus the margin) and near its height.</summary>
        public bool OnFloor(Vector3 at, float margin)
        {
            Vector3 flat = at - center;
            float height = flat.y;
            flat.y = 0f;
            return flat.magnitude <= radius + margin && Mathf.Abs(height) <= 3f + margin;
        }

        /// <summary>The whole arena shakes for that long.</summary>
        public void Tremble(float seconds)
        {
            ShakeEmitter.CreateSimpleShakeEmitter(center, new Wave { amplitude = 2f, frequency = 20f, cycleOffset = 0f }, seconds, radius * 3f, true);
        }

        /// <summary>Throws the body through the air onto the point, along a leap's arc.</summary>
        public void Throw(CharacterBody body, Vector3 to)
        {
            if (!body || !body.characterMotor) return;
            var thrown = body.GetComponent<KizunaThrown>();
            if (!thrown) thrown = body.gameObject.AddComponent<KizunaThrown>();
            thrown.leap = KizunaLeap.Plan(body.footPosition, to, 40f, 1f, 2.5f, 10f);
            thrown.age = 0f;
        }

        /// <summary>The duel moves: the floor is now around the clearing.</summary>
        public void MoveDuel(Vector3 clearing)
        {
            center = clearing;
        }
    }
}

namespace KizunaMod
{
    /// <summary>Carries a thrown body along its arc, then lets it go where it lands.</summary>
    internal class KizunaThrown : MonoBehaviour
    {
        public KizunaLeap leap;
        public float age;

        private void FixedUpdate()
        {
            var body = GetComponent<CharacterBody>();
            var motor = body ? body.characterMotor : null;
            if (!motor || leap == null)
            {
                Destroy(this);
                return;
            }
            age += Time.fixedDeltaTime;
            float t = Mathf.Clamp01(age / leap.Duration);
            motor.velocity = Vector3.zero;
            motor.moveDirection = Vector3.zero;
            if (t < 1f) motor.Motor.ForceUnground(0.1f);
            motor.Motor.SetPosition(leap.At(t) + (transform.position - body.footPosition), false);
            if (t >= 1f) Destroy(this);
        }
    }
}
