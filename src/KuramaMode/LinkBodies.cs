using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    /// <summary>
    /// The head held up in either of its two poses: it grows in at the body's
    /// feet, opens its jaw and pulls the camera back while it is raised.
    /// </summary>
    public class LinkHeadLook : MonoBehaviour
    {
        /// <summary>
        /// Bijuu opens the jaw to 40 degrees and Guard to 32.
        /// </summary>
        public enum Mode { Guard, Bijuu }

        /// <summary>
        /// Read clamped to 0..1, as a share of the mode's full jaw angle.
        /// </summary>
        public float jawTarget;
        private CharacterBody body;
        private GameObject head;
        private Transform model;
        private Transform jaw;
        private Quaternion jawRest;
        private Mode mode = Mode.Guard;
        private bool raised;
        private float grow;
        private float jawOpen;
        private float bottom;
        private float middle;
        /// <summary>
        /// Stays 1 until Make measures the skull, so Scale never divides by zero.
        /// </summary>
        private float length = 1f;
        /// <summary>
        /// Used until Make measures the real mouth.
        /// </summary>
        private Vector3 mouthLocal = new Vector3(0f, -0.9f, 2.6f);
        private bool cameraOn;
        private CameraTargetParams.CameraParamsOverrideHandle cameraHandle;

        /// <summary>Scales the head and the point its mouth is taken from.</summary>
        public float size = 1f;

        public static LinkHeadLook Get(CharacterBody body)
        {
            LinkHeadLook look = body.GetComponent<LinkHeadLook>();
            return look ? look : body.gameObject.AddComponent<LinkHeadLook>();
        }

        private void Awake() { body = GetComponent<CharacterBody>(); }

        /// <summary>Shows the head in the given pose and pulls the camera back.</summary>
        public void Raise(Mode raisedAs)
        {
            mode = raisedAs;
            raised = true;
            if (!head) Make();
            // Placed at once, so a reactivated head does not show a frame where it was last.
            if (head && !head.activeSelf) { head.SetActive(true); Place(); }
            Camera(true);
        }

        // The camera pulls back and up while the head is raised; only the
        // client with authority over the body changes it.
        private void Camera(bool on)
        {
            // cameraOn makes the override get added once and removed once. Without authority it
            // stays false, so removal is skipped as well.
            if (on == cameraOn || !body || !body.hasEffectiveAuthority) return;
            CameraTargetParams target = body.GetComponent<CameraTargetParams>();
            if (!target || !target.cameraParams) return;
            if (on)
            {
                CharacterCameraParamsData data = target.cameraParams.data;
                data.idealLocalCameraPos = new Vector3(0f, LinkStaticValues.headCameraHeight, -LinkStaticValues.headCameraDistance);
                data.pivotVerticalOffset = LinkStaticValues.headCameraPivot;
                // Blends in over 0.3 seconds at priority 0.7; removal blends out over 0.5 seconds.
                cameraHandle = target.AddParamsOverride(
                    new CameraTargetParams.CameraParamsOverrideRequest
                    { cameraParamsData = data, priority = 0.7f }, 0.3f);
            }
            else
            {
                target.RemoveParamsOverride(cameraHandle, 0.5f);
            }
            cameraOn = on;
        }

        /// <summary>Lowers it, and the jaw after it.</summary>
        public void Lower() { raised = false; }

        /// <summary>
        /// Dividing by the skull length makes any head 3.7 * size long at full growth. A 2-unit
        /// skull at size 1 is scaled by 1.85. The 0.01 floor keeps the scale above zero while it
        /// starts to grow.
        /// </summary>
        private float Scale => LinkStaticValues.skullLength * size / length * Mathf.Max(0.01f, Ease(grow));

        /// <summary>Where the head's mouth is now: on the head when there is
        /// one, otherwise a point in front of and above the body.</summary>
        public Vector3 MouthPoint
        {
            get
            {
                if (head) return head.transform.TransformPoint(mouthLocal);
                Vector3 forwardHere = Forward();
                if (!body) return transform.position;
                return body.footPosition + forwardHere * LinkStaticValues.bijuuMouthAhead * size
                       + Vector3.up * LinkStaticValues.bijuuMouthHeight * size;
            }
        }

        private void Make()
        {
            if (!LinkContent.headPrefab) return;
            // Not parented to the body; Place moves it every frame instead.
            head = Instantiate(LinkContent.headPrefab, Vector3.zero, Quaternion.identity);
            // Measured at the origin, unrotated and at scale 1, so the marker world positions
            // below are positions in head space. The model rotation is applied first, so the
            // measurements already include it.
            head.transform.localScale = Vector3.one;
            model = head.transform.Find("Model");
            if (!model) model = head.transform;
            model.localRotation = Quaternion.Euler(LinkStaticValues.headModelRotation);

            Transform front = null, back = null, bottomPiece = null;
            foreach (Transform t in head.GetComponentsInChildren<Transform>(true))
            {
                // Only the first jaw bone found is used, and it is not checked as a marker.
                if (!jaw && (t.name.EndsWith("head jaw") || t.name.EndsWith("kuti_down")))
                {
                    jaw = t;
                    jawRest = t.localRotation;
                    continue;
                }
                if (t.name == "SkullFront") front = t;
                else if (t.name == "SkullBack") back = t;
                else if (t.name == "SkullBottom") bottomPiece = t;
            }
            float front0, back0;
            if (front && back && bottomPiece)
            {
                front0 = front.position.z;
                back0 = back.position.z;
                bottom = bottomPiece.position.y;
            }
            else
            {
                // A head without its marks is measured from its renderers.
                Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
                // If there are no renderers at all, the unit box at the origin is used.
                bool first = true;
                foreach (Renderer r in head.GetComponentsInChildren<Renderer>(true))
                {
                    if (first) { bounds = r.bounds; first = false; }
                    else bounds.Encapsulate(r.bounds);
                }
                front0 = bounds.max.z;
                back0 = bounds.min.z;
                bottom = bounds.min.y;
            }
            middle = 0.5f * (front0 + back0);
            // The 0.1 floor caps the scale at 37 * size.
            length = Mathf.Max(0.1f, front0 - back0);

            // Without a jaw bone, the jaw is taken to be 40% of the skull length above the bottom,
            // at the middle.
            Vector3 jawAt = jaw ? jaw.position : new Vector3(0f, bottom + length * 0.4f, middle);
            // The mouth is 40% of the way down from the jaw to the bottom, and 70% of the way
            // forward from the jaw to the skull front. A jaw at y 1 over a bottom at 0 gives y
            // 0.6.
            mouthLocal = new Vector3(0f, jawAt.y - (jawAt.y - bottom) * 0.4f,
                                     Mathf.Lerp(jawAt.z, front0, 0.7f));
            Log.Info($"[KuramaHead] skull {back0:F2}..{front0:F2} (marks: {(front ? "yes" : "no")}), bottom {bottom:F2}, jaw {jawAt}, mouth {mouthLocal}");
            head.SetActive(false);
        }

        private Vector3 Forward()
        {
            Vector3 f = body && body.characterDirection ? body.characterDirection.forward : transform.forward;
            f.y = 0f;
            // Falls back to world forward when the facing is almost vertical.
            return f.sqrMagnitude > 0.001f ? f.normalized : Vector3.forward;
        }

        // Ease-out that overshoots a little before it settles.
        private static float Ease(float t)
        {
            t = Mathf.Clamp01(t) - 1f;
            return t * t * (2.4f * t + 1.4f) + 1f;
        }

        private void LateUpdate()
        {
            if (!head) return;
            bool alive = body && body.healthComponent && body.healthComponent.alive;
            // Seconds for a full change: 0.2 to grow in and 0.25 to shrink. A dead body's head
            // shrinks even while raised.
            float speed = (raised && alive ? LinkStaticValues.headAppearTime : LinkStaticValues.headVanishTime);
            grow = Mathf.MoveTowards(grow, raised && alive ? 1f : 0f, Time.deltaTime / Mathf.Max(0.01f, speed));

            // The camera is released as soon as the head is lowered, while it is still shrinking.
            if (!raised) Camera(false);
            if (grow <= 0f && !raised)
            {
                if (head.activeSelf) head.SetActive(false);
                return;
            }
            Place();

            float wanted = (mode == Mode.Bijuu ? LinkStaticValues.bijuuJawOpen : LinkStaticValues.jawOpen) * Mathf.Clamp01(jawTarget);
            // At 400 degrees per second, a full 40-degree opening takes 0.1 seconds.
            jawOpen = Mathf.MoveTowards(jawOpen, wanted, Time.deltaTime * 400f);
            // Applied on top of the rest rotation taken in Make.
            if (jaw) jaw.localRotation = jawRest * Quaternion.AngleAxis(jawOpen, LinkStaticValues.jawAxis);
        }

        private void Place()
        {
            if (!body) return;
            Vector3 forwardHere = Forward();
            float scale = Scale;
            // Set at the feet, with the skull's middle and bottom moved
            // along with the scale.
            float back = LinkStaticValues.headAhead * size;
            float down = LinkStaticValues.headBottom * size;
            // The head faces forward, so the skull's middle lands 0.35 * size ahead of the feet
            // and its bottom 0.1 * size below them, at any scale.
            Vector3 atRest = body.footPosition + forwardHere * (back - middle * scale) + Vector3.up * (down - bottom * scale);
            head.transform.SetPositionAndRotation(atRest, Quaternion.LookRotation(forwardHere));
            head.transform.localScale = Vector3.one * scale;
        }

        private void OnDestroy()
        {
            Camera(false);
            // The head is not a child of the body, so it has to be destroyed here.
            if (head) Destroy(head);
        }
    }

    /// <summary>
    /// The projectile's burst: on impact it spawns a LinkMiniZone where it
    /// is, and it still bursts if it is destroyed some other way during a run.
    /// </summary>
    public class LinkMiniImpact : MonoBehaviour, IProjectileImpactBehavior
    {
        /// <summary>
        /// Set before the object is destroyed, so an impact and the OnDestroy after it burst only
        /// once.
        /// </summary>
        private bool done;

        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            // Hits on the owner and on its own team do not burst it.
            if (done || !NetworkServer.active) return;
            ProjectileController controller = GetComponent<ProjectileController>();
            HurtBox box = impactInfo.collider ? impactInfo.collider.GetComponent<HurtBox>() : null;
            if (box && box.healthComponent && controller && controller.owner &&
                box.healthComponent.gameObject == controller.owner) return;
            TeamFilter mine = GetComponent<TeamFilter>();
            if (box && mine && box.teamIndex == mine.teamIndex) return;
            Collapse();
            Destroy(gameObject);
        }

        private void Collapse()
        {
            done = true;
            ProjectileController controller = GetComponent<ProjectileController>();
            ProjectileDamage hit = GetComponent<ProjectileDamage>();
            TeamFilter mine = GetComponent<TeamFilter>();
            LinkMiniZone.Spawn(controller ? controller.owner : null,
                               mine ? mine.teamIndex : TeamIndex.Player,
                               transform.position,
                               hit ? hit.damage : 0f, hit != null && hit.crit);
        }

        private void OnDestroy()
        {
            // Destroyed without an impact: it still bursts, unless the run is
            // over or its scene is unloading.
            if (!done && NetworkServer.active && Run.instance &&
                gameObject.scene.isLoaded)
                Collapse();
        }
    }

    /// <summary>
    /// Server-only burst: it pulls nearby enemies in for a moment, then hits
    /// every enemy once in a growing radius.
    /// </summary>
    public class LinkMiniZone : MonoBehaviour
    {
        private GameObject owner;
        private TeamIndex team;
        private float damage;
        private bool crit;
        private readonly HashSet<HealthComponent> struck = new HashSet<HealthComponent>();
        private float age;
        /// <summary>
        /// Seconds of pulling before the strike phase; raised to 0.7 when buried in a body.
        /// </summary>
        private float implode = LinkStaticValues.miniImplodeTime;
        private CharacterBody stuck;  // what the burst is buried in, if anything
        private Vector3 push;         // which way it was going when it gave way

        public static void Spawn(GameObject owner, TeamIndex team, Vector3 at,
                                 float damage, bool crit,
                                 GameObject stuckOn = null, Vector3 push = default)
        {
            if (!NetworkServer.active) return;
            GameObject zoneObject = new GameObject("LinkMiniZone");
            zoneObject.transform.position = at;
            LinkMiniZone zone = zoneObject.AddComponent<LinkMiniZone>();
            zone.owner = owner;
            zone.team = team;
            zone.damage = damage;
            zone.crit = crit;
            zone.stuck = stuckOn ? stuckOn.GetComponent<CharacterBody>() : null;
            // The push is kept level.
            push.y = 0f;
            // A push shorter than 0.1 after levelling is dropped.
            zone.push = push.sqrMagnitude > 0.01f ? push.normalized : Vector3.zero;
            if (zone.stuck)
            {
                // Buried in a body: the burst forms on it, takes longer to
                // implode and deals a smaller first hit.
                zone.implode = LinkStaticValues.miniStuckImplodeTime;
                zoneObject.transform.position = zone.stuck.corePosition;
                // The body it is buried in takes a fifth of the damage at once.
                LinkBodies.Hit(owner, zone.stuck, damage / 5f, crit, 0.5f, RoR2.DamageTypeCombo.GenericSecondary, Vector3.zero);
                RoR2.EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, zone.stuck.corePosition, true);
                if (ShippudenAssets.hitSparkEffect)
                    EffectManager.SpawnEffect(ShippudenAssets.hitSparkEffect,
                        new EffectData { origin = zone.stuck.corePosition, scale = 2f }, true);
            }
            if (LinkContent.miniBurstEffect)
            {
                EffectData burst = new EffectData
                {
                    origin = zoneObject.transform.position,
                    scale = LinkStaticValues.miniBlastRadius,
                    genericFloat = zone.implode
                };
                if (zone.stuck) burst.SetNetworkedObjectReference(zone.stuck.gameObject);
                EffectManager.SpawnEffect(LinkContent.miniBurstEffect, burst, true);
            }
        }

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age < implode)
            {
                Stick();
                Pull();
            }
            else
            {
                // r runs from 0 to 1 over 0.3 seconds, growing the radius from 0.5 to 8; 0.15
                // seconds in it is 4.25. The whole burst lasts implode + 0.3 seconds.
                float r = Mathf.Clamp01((age - implode) / LinkStaticValues.miniBlastGrowTime);
                Strike(Mathf.Lerp(0.5f, LinkStaticValues.miniBlastRadius, r));
                if (r >= 1f) Destroy(gameObject);
            }
        }

        /// <summary>Keeps the burst on the body it is buried in, for as long
        /// as that body lives.</summary>
        private void Stick()
        {
            if (!stuck) return;
            // A dead body is let go, and the burst stays where it was.
            if (!stuck.healthComponent || !stuck.healthComponent.alive) { stuck = null; return; }
            // The body is pushed along only at the start, and never a
            // champion or a boss.
            if (age < LinkStaticValues.miniPushTime && push != Vector3.zero &&
                !stuck.isChampion && !stuck.isBoss)
                LinkBodies.Move(stuck, push * LinkStaticValues.miniPushSpeed +
                                        Vector3.up * (stuck.isFlying ? 0f : 3f));
            transform.position = stuck.corePosition;
        }

        private void Pull()
        {
            Vector3 c = transform.position;
            // The pull reaches 10 units.
            foreach (CharacterBody b in LinkBodies.Enemies(team, c, LinkStaticValues.miniPullRadius))
            {
                // The one it is buried in keeps its place.
                if (b == stuck) continue;
                if (b.isChampion || b.isBoss)
                {
                    // Champions and bosses are slowed instead of moved. The 0.2-second buff is
                    // renewed every tick of the pull.
                    b.AddTimedBuff(RoR2.RoR2Content.Buffs.Slow60, 0.2f);
                    continue;
                }
                Vector3 toC = c - b.corePosition;
                float d = toC.magnitude;
                // Bodies already at the middle are left where they are.
                if (d < 0.6f) continue;
                // The closer a body is the faster it is pulled, never past the middle.
                float speed = Mathf.Lerp(18f, 9f, d / 10f);
                // The second limit keeps one tick's move from going past the middle.
                Vector3 want = toC / d * Mathf.Min(speed, d / Time.fixedDeltaTime);
                LinkBodies.Move(b, want);
            }
        }

        private void Strike(float radius)
        {
            Vector3 c = transform.position;
            foreach (CharacterBody b in LinkBodies.Enemies(team, c, radius))
            {
                HealthComponent h = b.healthComponent;
                // Each health component is hit once for the whole burst, even as the radius grows
                // over it.
                if (struck.Contains(h)) continue;
                struck.Add(h);
                Vector3 away = b.corePosition - c;
                away = away.sqrMagnitude > 0.01f ? away.normalized : Vector3.up;
                // Knockback of 1500 away from the middle and 600 upward; a body at the exact
                // middle is knocked straight up.
                LinkBodies.Hit(owner, b, damage, crit, LinkStaticValues.miniProcCoefficient,
                               RoR2.DamageTypeCombo.GenericSecondary, away * 1500f + Vector3.up * 600f);
            }
        }
    }

    /// <summary>
    /// The ball in Link's jaw: the bijuu ball effect on this transform at
    /// the given radius.
    /// </summary>
    public class LinkBallLook : MonoBehaviour
    {
        public float radius = 0.5f;

        private void Start()
        {
            // Run in Start, so a radius set right after AddComponent is still used.
            NarutoShippuden.Boss.BossVfx.BijuuBall(transform, radius);
        }
    }
}
