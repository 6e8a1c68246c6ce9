// Replacement of the KizunaMod framework, written from its callers in this plug-in: the bond hub
// (characters, parts, checks, signals, partners, shared effects, threads, timers).

namespace KizunaMod
{
    public static class Kizuna
    {
        /// <summary>What a named signal carries. Plain data; handlers read what they need.</summary>
        public class Signal
        {
            public CharacterBody source;
            public CharacterBody other;
            public Vector3 point;
        }

        /// <summary>A look a body's model can wear while it holds a buff (see ShowWhile).</summary>
        public class Look
        {
            public readonly string name;

            public Look(string name)
            {
                this.name = name;
            }
        }

        public static readonly Look KuramaCloak = new Look("KuramaCloak");

        private class Character
        {
            public Func<CharacterBody, bool> gate;
            public GameObject chargeEffect;
        }

        /// <summary>How far apart two partners may stand to start a bond move together.</summary>
        public const float togetherRange = 30f;
        /// <summary>How far from the pair a bond move looks for its target.</summary>
        public const float targetRange = 60f;

        private static readonly Dictionary<string, Character> characters = new Dictionary<string, Character>();
        // move -> body name -> a new part for that body's half of the move
        private static readonly Dictionary<string, Dictionary<string, Func<KizunaPart>>> parts = new Dictionary<string, Dictionary<string, Func<KizunaPart>>>();
        private static readonly Dictionary<string, Func<CharacterBody, bool>> checks = new Dictionary<string, Func<CharacterBody, bool>>();
        private static readonly Dictionary<string, List<Action<Signal>>> handlers = new Dictionary<string, List<Action<Signal>>>();
        private static readonly Dictionary<string, GameObject> shared = new Dictionary<string, GameObject>();
        private static readonly Dictionary<BuffDef, Look> looks = new Dictionary<BuffDef, Look>();

        /// <summary>Declares a bond character. While its gate holds it takes part in no bond.</summary>
        public static void RegisterCharacter(string bodyName, Func<CharacterBody, bool> gate, GameObject chargeEffect)
        {
            characters[bodyName] = new Character { gate = gate, chargeEffect = chargeEffect };
        }

        /// <summary>This body's half of a bond move; the partner's half comes under the same move name.</summary>
        public static void RegisterPart<T>(string move, string bodyName) where T : KizunaPart, new()
        {
            if (!parts.TryGetValue(move, out var halves)) parts[move] = halves = new Dictionary<string, Func<KizunaPart>>();
            halves[bodyName] = () => new T();
        }

        public static void RegisterCheck(string name, Func<CharacterBody, bool> check)
        {
            checks[name] = check;
        }

        /// <summary>False for an unknown check, a null body, or a check that throws.</summary>
        public static bool Check(string name, CharacterBody body)
        {
            if (!body || !checks.TryGetValue(name, out var check)) return false;
            try
            {
                return check(body);
            }
            catch (Exception e)
            {
                Debug.Log("[Kizuna] check " + name + ": " + e);
                return false;
            }
        }

        public static void On(string signal, Action<Signal> handler)
        {
            if (!handlers.TryGetValue(signal, out var list)) handlers[signal] = list = new List<Action<Signal>>();
            list.Add(handler);
        }

        /// <summary>Recorded, then runs every handler of the signal now, each on its own, over a copy of the list.</summary>
        public static void Raise(string signal, Signal data)
        {
            StandIn.Record.Add("signal", signal + " from " + (data.source ? data.source.name : "nobody") + (data.other ? " at " + data.other.name : ""));
            if (!handlers.TryGetValue(signal, out var list)) return;
            foreach (var handler in list.ToArray())
            {
                try
                {
                    handler(data);
                }
                catch (Exception e)
                {
                    Debug.Log("[Kizuna] signal " + signal + ": " + e);
                }
            }
        }

        public static void Raise(string signal, CharacterBody source, Vector3 point)
        {
            Raise(signal, new Signal { source = source, point = point });
        }

        /// <summary>A fresh list of the live bodies of that name that are partners of the body.</summary>
        public static List<CharacterBody> Partners(CharacterBody body, string bodyName)
        {
            var found = new List<CharacterBody>();
            if (!body) return found;
            foreach (var other in CharacterBody.readOnlyInstancesList)
                if (Is(other, bodyName) && ArePartners(body, other)) found.Add(other);
            return found;
        }

        /// <summary>Two live, different bodies of one team, both bond characters and neither gated.</summary>
        public static bool ArePartners(CharacterBody a, CharacterBody b)
        {
            if (!a || !b || a == b || !Alive(a) || !Alive(b)) return false;
            if (TeamOf(a) != TeamOf(b)) return false;
            return Available(a) && Available(b);
        }

        public static bool Is(CharacterBody body, string bodyName)
        {
            return body && BodyCatalog.GetBodyName(body.bodyIndex) == bodyName;
        }

        /// <summary>An effect another mod published under the key, or null.</summary>
        public static GameObject Shared(string key)
        {
            return shared.TryGetValue(key, out var prefab) && prefab ? prefab : null;
        }

        /// <summary>Publishes an effect prefab for the other mods' parts.</summary>
        public static void Share(string key, GameObject prefab)
        {
            shared[key] = prefab;
        }

        /// <summary>
        /// Lets the partner's part find a live transform of this body on this peer. The partner's half
        /// is another mod's and nothing here looks the transform up, so nothing is kept.
        /// </summary>
        public static void Publish(GameObject owner, string key, Transform transform)
        {
        }

        /// <summary>A short-lived link drawn between the two bodies: cosmetic, recorded as an effect.</summary>
        public static void Thread(CharacterBody from, CharacterBody to)
        {
            if (!from || !to) return;
            StandIn.Record.Add("effect", "KizunaThread");
        }

        /// <summary>Runs the action once, that much game time from now.</summary>
        public static void Later(float seconds, Action action)
        {
            KizunaRunner.Get().Add(Time.fixedTime + seconds, action);
        }

        /// <summary>While a body holds the buff its model wears the look.</summary>
        public static void ShowWhile(BuffDef buff, Look look)
        {
            if (buff) looks[buff] = look;
        }

        /// <summary>The look a body wears through its buffs, or null.</summary>
        public static Look LookOf(CharacterBody body)
        {
            if (!body) return null;
            foreach (var pair in looks)
                if (pair.Key && body.HasBuff(pair.Key)) return pair.Value;
            return null;
        }

        /// <summary>The vector made level and unit; the fallback, levelled, when it is too short.</summary>
        public static Vector3 Level(Vector3 v, Vector3 fallback)
        {
            v.y = 0f;
            if (v.sqrMagnitude > 1e-6f) return v.normalized;
            fallback.y = 0f;
            return fallback.sqrMagnitude > 1e-6f ? fallback.normalized : Vector3.forward;
        }

        /// <summary>The world floor under the point, looked for from above it to below it; else the point.</summary>
        public static Vector3 Ground(Vector3 at, float above, float below)
        {
            if (Physics.Raycast(at + Vector3.up * above, Vector3.down, out RaycastHit hit, above + below, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                return hit.point;
            return at;
        }

        /// <summary>
        /// What the framework does when two partners stand together and call a bond move: the enemy
        /// nearest the pair is the target, and each of the two enters its registered half of the move.
        /// False when they aren't partners, stand apart, have no half of the move, or no enemy is near.
        /// </summary>
        public static bool StartBond(CharacterBody starter, CharacterBody partner, string move, CharacterBody enemy = null)
        {
            if (!ArePartners(starter, partner) || !parts.TryGetValue(move, out var halves)) return false;
            if ((starter.footPosition - partner.footPosition).sqrMagnitude > togetherRange * togetherRange) return false;
            Vector3 middle = Vector3.Lerp(starter.footPosition, partner.footPosition, 0.5f);
            if (!enemy) enemy = NearestEnemy(middle, TeamOf(starter));
            if (!enemy) return false;

            Vector3 target = Ground(enemy.footPosition, 3f, 6f);
            Vector3 facing = starter.characterDirection ? starter.characterDirection.forward : starter.transform.forward;
            Vector3 forward = Level(target - middle, facing);

            bool started = false;
            foreach (var (body, other) in new[] { (starter, partner), (partner, starter) })
            {
                string name = BodyCatalog.GetBodyName(body.bodyIndex);
                if (!halves.TryGetValue(name, out var make)) continue;
                var machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
                if (!machine) continue;
                KizunaPart part = make();
                part.move = move;
                part.target = target;
                part.forward = forward;
                part.partner = other;
                if (!machine.SetInterruptState(part, InterruptPriority.Death)) continue;
                started = true;
                var effect = characters[name].chargeEffect;
                if (effect) EffectManager.SpawnEffect(effect, new EffectData { origin = body.corePosition, scale = 1f }, true);
            }
            if (started) Thread(starter, partner);
            return started;
        }

        private static CharacterBody NearestEnemy(Vector3 from, TeamIndex team)
        {
            CharacterBody best = null;
            float bestDistance = targetRange * targetRange;
            foreach (var body in CharacterBody.readOnlyInstancesList)
            {
                if (!Alive(body) || TeamOf(body) == team || TeamOf(body) == TeamIndex.Neutral) continue;
                float distance = (body.footPosition - from).sqrMagnitude;
                if (distance > bestDistance) continue;
                best = body;
                bestDistance = distance;
            }
            return best;
        }

        internal static bool Alive(CharacterBody body)
        {
            return body && body.healthComponent && body.healthComponent.alive;
        }

        internal static TeamIndex TeamOf(CharacterBody body)
        {
            return body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
        }

        internal static bool IsCharacter(CharacterBody body)
        {
            return body && characters.ContainsKey(BodyCatalog.GetBodyName(body.bodyIndex));
        }

        private static bool Available(CharacterBody body)
        {
            if (!characters.TryGetValue(BodyCatalog.GetBodyName(body.bodyIndex), out var character)) return false;
            try
            {
                return character.gate == null || !character.gate(body);
            }
            catch (Exception e)
            {
                Debug.Log("[Kizuna] gate: " + e);
                return false;
            }
        }
    }
}
