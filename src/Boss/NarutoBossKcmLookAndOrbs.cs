using System;
using System.Collections.Generic;
using RoR2;
using RoR2.Projectile;
using EntityStates;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using NarutoShippudenMod.Modules;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // the boss's looks by stage: plain, Kurama or Link renderers, the aura while transformed,
    // and the burst and steam cues when the transformation comes and goes
    public class NarutoBossKcmLook : MonoBehaviour
    {
        // how long a stage forced by ShowNow holds before the real stage takes over
        private const float headStart = 1.5f;

        private CharacterBody body;
        private Transform model;
        private Animator animator;
        private int shown;
        private int forced = -1;
        private float forcedUntil;
        private GameObject aura;

        private static readonly string[] own = new string[] { "NarutoShippudenBody", "NarutoShippudenEyes" };

        public static int Shown(GameObject bodyObject)
        {
            NarutoBossKcmLook look = bodyObject ? bodyObject.GetComponent<NarutoBossKcmLook>() : null;
            // This is 0 for an object without this component.
            return look ? look.shown : 0;
        }

        public static void ShowNow(GameObject bodyObject, int stage)
        {
            NarutoBossKcmLook look = bodyObject ? bodyObject.GetComponent<NarutoBossKcmLook>() : null;
            if (!look) return;
            look.forced = stage;
            look.forcedUntil = Time.time + headStart;
            look.Refresh();
        }

        private void Start()
        {
            body = GetComponent<CharacterBody>();
            model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            animator = model ? model.GetComponent<Animator>() : null;
        }

        // the animator's Kurama parameter is set every frame to the stage shown
        private void LateUpdate()
        {
            Refresh();
            if (animator) animator.SetFloat("Kurama", shown);
        }

        private int Wanted()
        {
            int stage = NarutoBossKcm.Stage(body);
            // While exposed, stage 1 shows as plain. KcmOrbRun drops the orbs under the same
            // condition, so the look and the orbs agree.
            if (stage == 1 && NarutoBossKcm.Exposed(body)) stage = 0;
            if (forced >= 0)
            {
                // A forced stage holds only until headStart runs out or the real stage catches up
                // with it; after that it is cleared and the real stage wins again.
                if (Time.time < forcedUntil && stage != forced) return forced;
                forced = -1;
            }
            return stage;
        }

        private void Refresh()
        {
            if (!body || !model) return;
            int stage = Wanted();
            if (stage != shown) Show(stage);
        }

        private void Show(int stage)
        {
            int previous = shown;
            shown = stage;

            ChildLocator children = model.GetComponent<ChildLocator>();
            if (children)
            {
                foreach (string name in KuramaMode.KuramaContent.KuramaRenderers) SetActive(children, name, stage == 1);
                foreach (string name in KuramaMode.LinkContent.LinkRenderers) SetActive(children, name, stage == 2);
                if (!NarutoBossLook.Shown(gameObject))
                    foreach (string name in own) SetActive(children, name, stage == 0);
            }

            // The aura is made only once on leaving plain; moving between stages 1 and 2 keeps the
            // same one.
            if (stage > 0 && !aura && KuramaMode.KuramaContent.auraPrefab)
            {
                Transform chest = children ? children.FindChild("Chest") : null;
                aura = UnityEngine.Object.Instantiate(KuramaMode.KuramaContent.auraPrefab, chest ? chest : transform);
                aura.transform.localPosition = Vector3.zero;
                aura.transform.localRotation = Quaternion.identity;
            }
            else if (stage == 0 && aura)
            {
                foreach (ParticleSystem particles in aura.GetComponentsInChildren<ParticleSystem>())
                    particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                // Emission stops first and the object lives one more second, so the particles
                // already out can fade. The field is cleared at once so the next transformation
                // makes a fresh aura.
                UnityEngine.Object.Destroy(aura, 1f);
                aura = null;
            }

            // a burst at his feet when he transforms, steam when he falls back to plain
            if (stage > 0 && previous == 0 && KuramaMode.KuramaContent.enterBurstEffect)
                EffectManager.SpawnEffect(KuramaMode.KuramaContent.enterBurstEffect,
                    new EffectData { origin = body.footPosition, scale = 8f }, false);
            else if (stage == 0 && previous > 0 && FourTails.FourTailsContent.steamEffect)
                EffectManager.SpawnEffect(FourTails.FourTailsContent.steamEffect,
                    new EffectData { origin = body.corePosition, scale = 2.5f }, false);
        }

        private static void SetActive(ChildLocator children, string name, bool active)
        {
            Transform t = children.FindChild(name);
            // Missing children are skipped, and a renderer is toggled only when its state differs.
            if (t && t.gameObject.activeSelf != active) t.gameObject.SetActive(active);
        }

        private void OnDestroy()
        {
            if (aura) Destroy(aura);
        }
    }

    // one orb per stack of the orbs buff, fanned in an arc behind him
    public class KcmOrbFan : MonoBehaviour
    {
        private readonly List<GameObject> orbs = new List<GameObject>();
        private CharacterBody body;

        private void Awake() => body = GetComponent<CharacterBody>();

        // the spot of orb index out of count: an arc behind him, highest in the middle
        public static Vector3 Point(CharacterBody body, int index, int count)
        {
            Vector3 fwd = BossStrike.Flat(body.characterDirection ? body.characterDirection.forward : body.transform.forward);
            // When the facing is nearly zero once flattened, world forward is used so the arc
            // still has a direction.
            fwd = fwd.sqrMagnitude > 1e-3f ? fwd.normalized : Vector3.forward;
            // For count 5 the angles are -70, -35, 0, 35 and 70 degrees. The arc is then 0, 0.5,
            // 1, 0.5 and 0, so the heights above the core are 2.5, 3.75, 5, 3.75 and 2.5 m. With
            // count 1 the single orb sits in the middle at the top.
            float angle = count > 1 ? Mathf.Lerp(-70f, 70f, index / (count - 1f)) : 0f;
            Vector3 dir = Quaternion.AngleAxis(angle, Vector3.up) * -fwd;
            float arc = 1f - Mathf.Abs(angle) / 140f;
            return body.corePosition + dir * (2.6f + body.radius) + Vector3.up * (2.5f + 2.5f * arc);
        }

        private void LateUpdate()
        {
            int want = body && NarutoBossKcm.orbsBuff ? body.GetBuffCount(NarutoBossKcm.orbsBuff) : 0;
            if (!body || (body.healthComponent && !body.healthComponent.alive)) want = 0;

            // Orbs are removed from the end, the ones at the lowest slots.
            while (orbs.Count > want)
            {
                GameObject o = orbs[orbs.Count - 1];
                orbs.RemoveAt(orbs.Count - 1);
                if (o) Destroy(o);
            }
            // Without the orb prefab no orbs are made, and the loop ends at once.
            while (orbs.Count < want && ShippudenAssets.rasenganOrbPrefab)
            {
                GameObject o = UnityEngine.Object.Instantiate(ShippudenAssets.rasenganOrbPrefab);
                o.transform.localScale = ShippudenAssets.rasenganOrbPrefab.transform.localScale * 2.4f;
                orbs.Add(o);
            }
            // orb j sits at slot 4 - j, so the last one is the next to be thrown
            for (int j = 0; j < orbs.Count; j++) if (orbs[j]) orbs[j].transform.position = Point(body, 4 - j, 5);
        }

        private void OnDestroy()
        {
            foreach (GameObject o in orbs) if (o) Destroy(o);
        }
    }

    // throws the fanned orbs one at a time at foes within reach, each with a ground warning and
    // a blast where it lands; the orbs are dropped when he dies, leaves the stage or is exposed
    public class KcmOrbRun : MonoBehaviour
    {
        private CharacterBody body;
        private float next;
        private int turn;

        private void Awake() => body = GetComponent<CharacterBody>();

        // stocks five orbs; the first throw waits a moment
        public void Equip()
        {
            if (!NetworkServer.active || !body || !NarutoBossKcm.orbsBuff) return;
            body.SetBuffCount(NarutoBossKcm.orbsBuff.buffIndex, 5);
            next = Time.fixedTime + 0.6f;
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active || !body || !NarutoBossKcm.orbsBuff) return;
            int n = body.GetBuffCount(NarutoBossKcm.orbsBuff);
            if (n <= 0) return;
            if (!(body.healthComponent && body.healthComponent.alive) || NarutoBossKcm.Stage(body) != 1 || NarutoBossKcm.Exposed(body))
            {
                body.SetBuffCount(NarutoBossKcm.orbsBuff.buffIndex, 0);
                return;
            }
            // The timer is checked after the drop check, so the orbs are dropped even between
            // throws.
            if (Time.fixedTime < next) return;

            // The next try is scheduled even when no one is in reach, so he retries every 0.7 s
            // without spending an orb.
            next = Time.fixedTime + 0.7f;
            List<CharacterBody> foes = NarutoBossBrain.Foes(body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Monster);
            foes.RemoveAll(foe => (foe.corePosition - body.corePosition).sqrMagnitude > 90f * 90f);
            if (foes.Count == 0) return;

            // This is round robin over the foes in reach now, so the order shifts whenever that
            // list changes.
            CharacterBody target = foes[turn++ % foes.Count];
            // The fan spot is taken before the buff count is lowered. With n = 5 this is slot 0,
            // the last orb's spot; with n = 4 it is slot 1.
            Vector3 fan = KcmOrbFan.Point(body, 5 - n, 5);
            Vector3 at = BossVfx.Ground(target.footPosition, 3f, 30f);
            body.SetBuffCount(NarutoBossKcm.orbsBuff.buffIndex, n - 1);

            // The warning time, the flight time and the blast delay are all 0.8 s and must stay
            // equal, so that the orb lands and the blast hits just as the warning ends.
            BossVfx.Warn(BossVfx.Shape.Circle, at, Vector3.forward, 4f, 0.8f, NarutoBossKcm.gold);
            KcmOrbSlam.Throw(body, fan, at, 0.8f);
            CharacterBody owner = body;
            BossStrike.After(0.8f, delegate
            {
                // The boss may be gone by the time the blast comes; then no blast is dealt.
                if (!owner) return;
                BossStrike.Blast(owner, at, 4f, 3f, 1400f, 500f, DamageTypeCombo.Generic);
                if (ShippudenAssets.rasenganBlastEffect)
                    EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect,
                        new EffectData { origin = at, scale = 4f }, true);
            });
        }
    }

    // the thrown orb's flight from the fan to where it lands, with the boss's chakra arm following
    // it; the blast itself is dealt by the thrower, so this only shows the toss and cleans up
    public class KcmOrbSlam : MonoBehaviour
    {
        /// <summary>
        /// This default is used when the effect data carries no flight time above 0.05 s.
        /// </summary>
        private float time = 0.8f;
        private Vector3 from, to;
        private float age;
        private GameObject orb;
        private FourTails.ChakraArmLine arm;
        private Transform root;

        private const float reachShare = 0.25f; // share of the flight the arm spends reaching the orb
        private const float pullBack = 0.2f;    // the arm's snap back to its root

        public static GameObject CreatePrefab()
        {
            GameObject prefab = new GameObject("NarutoBossKcmOrbSlam");
            GameObject e = R2API.PrefabAPI.InstantiateClone(prefab, "NarutoBossKcmOrbSlam", false);
            UnityEngine.Object.Destroy(prefab);
            EffectComponent c = e.AddComponent<EffectComponent>();
            c.applyScale = false;
            c.positionAtReferencedTransform = false;
            c.parentToReferencedTransform = false;
            VFXAttributes a = e.AddComponent<VFXAttributes>();
            a.vfxPriority = VFXAttributes.VFXPriority.Always;
            a.DoNotPool = true;
            // The effect object is removed after 3 s whatever the flight time.
            e.AddComponent<DestroyOnTimer>().duration = 3f;
            e.AddComponent<KcmOrbSlam>();
            Content.CreateAndAddEffectDef(e);
            return e;
        }

        // the boss's chakra arm and its sphere fly together for the toss
        public static void Throw(CharacterBody boss, Vector3 from, Vector3 to, float flight)
        {
            if (!NetworkServer.active || !NarutoBossKcm.orbSlamEffect || !boss) return;
            // The landing spot rides in origin, the fan spot in start and the flight time in
            // genericFloat; Start reads them back the same way.
            EffectData d = new EffectData { origin = to, start = from, genericFloat = flight };
            d.SetNetworkedObjectReference(boss.gameObject);
            EffectManager.SpawnEffect(NarutoBossKcm.orbSlamEffect, d, true);
        }

        private void Start()
        {
            EffectComponent c = GetComponent<EffectComponent>();
            EffectData d = c ? c.effectData : null;
            // Without effect data there is nothing to show.
            if (d == null) { Destroy(gameObject); return; }
            to = d.origin;
            from = d.start;
            if (d.genericFloat > 0.05f) time = d.genericFloat;

            GameObject obj = d.ResolveNetworkedObjectReference();
            CharacterBody boss = obj ? obj.GetComponent<CharacterBody>() : null;
            root = boss ? KuramaMode.KuramaOrbs.ArmRoot(boss) : null;

            if (ShippudenAssets.rasenganOrbPrefab)
            {
                orb = UnityEngine.Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, from, Quaternion.identity);
                orb.transform.localScale = ShippudenAssets.rasenganOrbPrefab.transform.localScale * 2.4f;
            }
            if (root)
            {
                arm = FourTails.ChakraArmLine.Create(root, true);
                if (arm) { arm.thickness = 1.1f; arm.tip = root.position; }
            }
            if (boss)
                Util.PlaySound(KuramaMode.KuramaSounds.orbThrow, boss.gameObject);
        }

        private void Update()
        {
            age += Time.deltaTime;

            // the arm first reaches out to the orb while it holds at the fan, then follows it in
            // flight, then snaps back to its root
            float reachAt = time * reachShare;
            Vector3 rootPos = root ? root.position : from;
            if (age < reachAt)
            {
                if (orb) orb.transform.position = from;
                if (arm)
                {
                    float reach = Mathf.Clamp01(age / reachAt);
                    // This eases out: at half the reach time the arm is 75% of the way to the orb.
                    arm.tip = Vector3.Lerp(rootPos, from, 1f - (1f - reach) * (1f - reach));
                }
                return;
            }
            // With time 0.8 the arm reaches for 0.2 s and the orb flies for 0.6 s. The 0.05 floor
            // keeps the division finite.
            float t = Mathf.Clamp01((age - reachAt) / Mathf.Max(0.05f, time - reachAt));
            // Squaring t starts the flight slow and speeds it up. The sine adds a 4 m hop that
            // peaks at t = 0.5, when only a quarter of the flat distance is covered.
            Vector3 pos = Vector3.Lerp(from, to, Mathf.Pow(t, 2f)) + Vector3.up * Mathf.Sin(t * Mathf.PI) * 4f;
            if (orb)
            {
                orb.transform.position = pos;
                if (t >= 1f) Destroy(orb);
            }
            if (!arm) return;
            if (t < 1f) { arm.tip = pos; return; }
            // age - time is the time since landing; the arm takes 0.2 s to get back.
            float back = Mathf.Clamp01((age - time) / pullBack);
            arm.tip = Vector3.Lerp(to, rootPos, back);
            if (back >= 1f) { Destroy(arm.gameObject); arm = null; }
        }

        private void OnDestroy()
        {
            if (orb) Destroy(orb);
            if (arm) Destroy(arm.gameObject);
        }
    }

    // a ball he rolls out along a line. damage to it pushes it back by its share of his health;
    // at 40 m out, or where the ground breaks off, it bursts where it is; pushed back to 2 m it
    // bursts on him instead and staggers him
    public class BossClashBall : MonoBehaviour, IOnTakeDamageServerReceiver
    {
        public CharacterBody owner;
        public Vector3 origin;
        public Vector3 direction;

        /// <summary>
        /// The ball starts 3 m out along its line.
        /// </summary>
        private float along = 3f;
        private float nextDrag;
        private float lastPushLog;
        private bool done;
        private HealthComponent health;
        private GameObject lastHitter;
        // how far it has moved: a sudden rise or drop in the ground ends it only once it has rolled
        private Vector3 rolled;

        // the bomb's components that would steer, detonate, time out or drive the ball
        private static readonly HashSet<string> strip = new HashSet<string>
        {
            "ProjectileSteerTowardTarget", "ProjectileTargetComponent", "ProjectileDirectionalTargetFinder", "ProjectileSphereTargetFinder",
            "ProjectileImpactExplosion", "ProjectileSimple", "ProjectileExplosion", "DestroyOnTimer",
            "ProjectileFuse", "ProjectileSingleTargetImpact", "ProjectileOverlapAttack", "HoverAI",
            "EntityStateMachine", "NetworkStateMachine", "CharacterDeathBehavior", "MineProximityDetonator",
        };

        public static GameObject CreatePrefab()
        {
            AsyncOperationHandle<GameObject> op = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Vagrant/VagrantTrackingBomb.prefab");
            GameObject vagrant = op.WaitForCompletion();
            if (!vagrant) { Log.Error("the rival's Link: no Vagrant tracking bomb to build the clashing Tailed Beast Ball on"); return null; }

            GameObject prefab = R2API.PrefabAPI.InstantiateClone(vagrant, "QuaneniaNarutoBossClashBall", true);

            // three passes; ProjectileTargetComponent goes only after the first, once nothing that
            // needs it is left
            for (int pass = 0; pass < 3; pass++)
                foreach (Component comp in prefab.GetComponentsInChildren<Component>(true))
                {
                    string n = comp ? comp.GetType().Name : null;
                    // Every pass but the first also removes ProjectileTargetComponent.
                    if (n != null && strip.Contains(n) && (pass > 0 || n != "ProjectileTargetComponent")) UnityEngine.Object.DestroyImmediate(comp, true);
                }

            // the bomb's own look is hidden
            foreach (Renderer r in prefab.GetComponentsInChildren<Renderer>(true)) r.enabled = false;

            ProjectileController controller = prefab.GetComponent<ProjectileController>();
            if (controller)
            {
                controller.ghostPrefab = null;
                System.Reflection.FieldInfo ghost = typeof(ProjectileController).GetField("ghostPrefabAddress")
                                                   ?? typeof(ProjectileController).GetField("ghostPrefabReference");
                // The ghost reference is emptied under whichever of the two field names exists; if
                // neither exists, nothing is set.
                if (ghost != null) ghost.SetValue(controller, new AssetReferenceT<GameObject>(string.Empty));
                controller.procCoefficient = 0f;
            }

            // kinematic: the ball is moved by hand along its line
            Rigidbody rb = prefab.GetComponent<Rigidbody>();
            if (rb) { rb.isKinematic = true; rb.useGravity = false; }

            foreach (Collider c in prefab.GetComponentsInChildren<Collider>(true))
            {
                // Only hurtbox colliders stay on, so the ball takes hits but blocks nothing. With
                // a lossy scale of 2, a local radius of 2 gives 4 m.
                if (!c.GetComponent<HurtBox>()) { c.enabled = false; continue; }
                // the hurtbox sized to a 4 m radius
                if (c is SphereCollider sc) sc.radius = 4f / Mathf.Max(0.01f, c.transform.lossyScale.x);
            }

            CharacterBody body = prefab.GetComponent<CharacterBody>();
            if (body)
            {
                // The huge health, together with the heal back to full on every hit and the
                // immunity to executes, keeps damage from ever killing the ball.
                body.baseMaxHealth = 1000000f;
                body.levelMaxHealth = 0f;
                body.baseArmor = 0f;
                body.baseNameToken = "QUANENIA_NARUTOSHIPPUDEN_BOSS_NAME";
                body.bodyFlags |= CharacterBody.BodyFlags.ImmuneToExecutes;
            }

            HealthComponent hp = prefab.GetComponent<HealthComponent>();
            if (hp) hp.dontShowHealthbar = true;

            prefab.AddComponent<BossClashBall>();
            prefab.AddComponent<KuramaMode.LinkBallLook>().radius = 3.2f;

            List<string> built = new List<string>();
            foreach (Component comp in prefab.GetComponentsInChildren<Component>(true))
                if (comp) built.Add(comp.GetType().Name);
            Log.Info("the rival's clashing Tailed Beast Ball is made of: " + string.Join(", ", built));

            Content.AddProjectilePrefab(prefab);
            if (body) Content.AddCharacterBodyPrefab(prefab);
            return prefab;
        }

        // rolls the ball out from the boss along a flat direction
        public static GameObject Launch(CharacterBody boss, Vector3 from, Vector3 way)
        {
            if (!NetworkServer.active || !NarutoBossKcm.clashBallPrefab || !boss) return null;
            way = BossStrike.Flat(way);
            way = way.sqrMagnitude > 0.01f ? way.normalized : Vector3.forward;

            GameObject obj = UnityEngine.Object.Instantiate(NarutoBossKcm.clashBallPrefab, from, Quaternion.LookRotation(way));
            BossClashBall ball = obj.GetComponent<BossClashBall>();
            ball.owner = boss;
            // The line runs from his feet, flattened, at the height of the launch point.
            ball.origin = BossStrike.Flat(boss.footPosition) + Vector3.up * from.y;
            ball.direction = way;
            // This is the same spot Point() gives at along = 3.
            obj.transform.position = BossVfx.Ground(ball.origin + way * ball.along, 6f, 12f) + Vector3.up * 3.2f;

            ProjectileController controller = obj.GetComponent<ProjectileController>();
            if (controller) controller.owner = boss.gameObject;
            TeamFilter filter = obj.GetComponent<TeamFilter>();
            if (filter && boss.teamComponent) filter.teamIndex = boss.teamComponent.teamIndex;
            TeamComponent team = obj.GetComponent<TeamComponent>();
            if (team && boss.teamComponent) team.teamIndex = boss.teamComponent.teamIndex;

            NetworkServer.Spawn(obj);
            Log.Info($"the Naruto rival's Tailed Beast Ball rolls out at {obj.transform.position}");
            return obj;
        }

        private void Start()
        {
            health = GetComponent<HealthComponent>();
        }

        // where the ball sits on the line: whatever ground there is, above or below
        private Vector3 Point()
        {
            return BossVfx.Ground(origin + direction * along, 6f, 12f) + Vector3.up * 3.2f;
        }

        // damage to the ball pushes it back by its share of his full health; the ball itself is
        // healed back to full at once
        public void OnTakeDamageServer(DamageReport report)
        {
            if (done || !owner || report == null) return;
            HealthComponent hp = owner.healthComponent;
            // Pushback is 250 m per full health of the boss. For example, a 100 hit on a boss with
            // 10000 full health gives a share of 0.01, so 2.5 m back. The floor of 1 guards a zero
            // full health.
            float share = hp ? report.damageDealt / Mathf.Max(1f, hp.fullHealth) : 0f;
            along -= share * 250f;

            // Logged at most twice a second.
            if (Time.time - lastPushLog > 0.5f)
            {
                lastPushLog = Time.time;
                Log.Info($"the Naruto rival's Tailed Beast Ball struck: pushed back to {along:0.0} m");
            }
            if (report.attacker) lastHitter = report.attacker;
            if (health) health.Networkhealth = health.fullHealth;
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active || done) return;
            // If his boss is gone, the ball vanishes with no blast.
            if (!owner || !owner.healthComponent || !owner.healthComponent.alive)
            {
                Destroy(gameObject); // its boss is gone
                return;
            }

            // it rolls on along its line at a steady pace; only damage pushes it back
            float speed = 8f;
            // At 8 m/s an untouched ball goes from 3 m to 40 m in about 4.6 s.
            along += speed * Time.fixedDeltaTime;

            Vector3 at = Point();
            float beside = at.y - transform.position.y; // up a bank or down a cliff
            // The ground counts as broken off only after more than 1 m of net travel, and only on
            // a rise of more than 3 m or a drop of more than 6 m.
            bool broke = rolled.sqrMagnitude > 1f && (beside > 3f || beside < -6f);
            // The far end is checked before the backfire. Along only falls to 2 m or less through
            // damage.
            if (along >= 40f || broke)
            {
                Log.Info($"the Naruto rival's Tailed Beast Ball: its dome at {along:0} m" + (broke ? " (the ground broke off)" : ""));
                Dome(transform.position);
                return;
            }
            if (along <= 2f)
            {
                Backfire();
                return;
            }

            rolled += at - transform.position;
            // The roll fits a 3.2 m radius: one full turn every 2π × 3.2 ≈ 20.1 m.
            transform.SetPositionAndRotation(at, Quaternion.LookRotation(direction) * Quaternion.AngleAxis(along / 3.2f * 360f / (2f * Mathf.PI), Vector3.right));

            if (Time.fixedTime >= nextDrag)
            {
                // Those near the ball are dragged four times a second.
                nextDrag = Time.fixedTime + 0.25f;
                Drag(at);
            }
        }

        // hits and shoves everything within 4.5 m of the ball forward along its line
        private void Drag(Vector3 at)
        {
            Vector3 way = direction;
            BossStrike.Hit(owner,
                body => (body.corePosition - at).sqrMagnitude <= (4.5f + body.radius) * (4.5f + body.radius),
                1f,
                body => way * 900f + Vector3.up * 300f,
                DamageTypeCombo.Generic, 0.3f);
        }

        // the ball reached its end: a large blast where it stands
        private void Dome(Vector3 at)
        {
            // Setting done first stops any later damage or update from acting on the ball before
            // it is destroyed.
            done = true;

            BossStrike.Blast(owner, at, 16f, 8f, 3600f, 1500f, DamageTypeCombo.Generic);
            if (FourTails.FourTailsContent.explosionEffect)
                EffectManager.SpawnEffect(FourTails.FourTailsContent.explosionEffect,
                    new EffectData { origin = at, scale = 16f }, true);
            if (KuramaMode.LinkContent.miniBurstEffect)
                EffectManager.SpawnEffect(KuramaMode.LinkContent.miniBurstEffect,
                    new EffectData { origin = at, scale = 16f }, true);
            BossStrike.Shake(at, 4f, 0.8f, 120f);
            Destroy(gameObject);
        }

        // the ball was pushed all the way back: it bursts on him, credited to the last hitter,
        // and staggers him
        private void Backfire()
        {
            done = true;

            Vector3 at = owner.corePosition;
            HealthComponent hp = owner.healthComponent;
            if (hp)
                hp.TakeDamage(new DamageInfo
                {
                    attacker = lastHitter,
                    inflictor = gameObject,
                    damage = hp.fullHealth * 0.06f,
                    position = at,
                    procCoefficient = 0f,
                    damageType = DamageType.BypassArmor | DamageType.BypassBlock,
                });

            if (FourTails.FourTailsContent.explosionEffect)
                EffectManager.SpawnEffect(FourTails.FourTailsContent.explosionEffect,
                    new EffectData { origin = at, scale = 10f }, true);
            BossStrike.Shake(at, 4, 0.7f, 100f);

            EntityStateMachine body = EntityStateMachine.FindByCustomName(owner.gameObject, "Body");
            // Death priority lets the stagger override whatever state he is in.
            if (body) body.SetInterruptState(new BossLinkKnocked(), InterruptPriority.Death);

            Log.Info("the Naruto rival's Tailed Beast Ball was struck back: it bursts on him");
            Destroy(gameObject);
        }
    }
}
