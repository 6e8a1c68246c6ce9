/*
 * Server-side combat helpers for a boss: a fixed-step delay queue, shape tests for circles,
 * sectors and strips, line-of-sight and ground-reach probes, and one shared Hit routine that
 * damages each living foe a predicate accepts. Nested MonoBehaviours each drive one timed attack
 * on a throwaway GameObject, call Hit on physics steps, and destroy themselves when finished or
 * when their owner is gone. Init must run before After is useful, since it hooks Tick into the
 * fixed update and empties the queue at each server stage start. HealthComponent sets passed to
 * Hit keep one attack from striking the same target twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    internal static class BossStrike
    {
        /// <summary>
        /// One queued action and the Time.fixedTime at which it becomes due.
        /// </summary>
        private struct Later
        {
            public float at;
            public Action action;
        }

        /// <summary>
        /// Shared by every caller; filled only by After and drained only by Tick, both of which do
        /// nothing unless the server is active.
        /// </summary>
        private static readonly List<Later> later = new List<Later>();
        private static bool hooked;

        internal static void Init()
        {
            // Keeps a second call from subscribing Tick and the stage-clear handler again.
            if (hooked)
            {
                return;
            }

            hooked = true;
            RoR2Application.onFixedUpdate += Tick;
            // Pending blows are dropped when a new stage begins, so none fires into the next
            // stage.
            Stage.onServerStageBegin += delegate { later.Clear(); };
        }

        /// <summary>
        /// Times are absolute on the fixed clock: After(1.5f, a) at fixedTime 10 stores 11.5 and
        /// runs on the first Tick at or past 11.5. Zero or negative delays run on the next Tick.
        /// Calls on a client or with a null action are ignored.
        /// </summary>
        internal static void After(float seconds, Action action)
        {
            if (!NetworkServer.active || action == null)
            {
                return;
            }

            later.Add(new Later { at = Time.fixedTime + seconds, action = action });
        }

        private static void Tick()
        {
            if (!NetworkServer.active || later.Count == 0)
            {
                return;
            }

            float now = Time.fixedTime;
            // Walking backward lets RemoveAt drop the current entry without shifting the ones
            // still to visit; actions that call After here append past i, so they wait at least
            // until the next Tick.
            for (int i = later.Count - 1; i >= 0; i--)
            {
                if (later[i].at > now)
                {
                    continue;
                }

                Action action = later[i].action;
                // Removed before running, so an action that throws is not retried on every later
                // tick.
                later.RemoveAt(i);
                // The catch logs and moves on, so one failing action does not stop the others due
                // in the same step.
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error("the rival's delayed blow failed: " + e);
                }
            }
        }

        internal static bool Foe(CharacterBody body, TeamIndex team)
        {
            if (!body || !body.healthComponent || !body.healthComponent.alive)
            {
                return false;
            }

            // A body without a team component counts as None, so it is never a foe.
            TeamIndex theirs = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
            return theirs != team && theirs != TeamIndex.None && theirs != TeamIndex.Neutral;
        }

        /// <summary>
        /// Vector3 is a struct, so zeroing y changes only the local copy, not the caller's vector.
        /// </summary>
        internal static Vector3 Flat(Vector3 v)
        {
            v.y = 0f;
            return v;
        }

        /// <summary>
        /// Tests the foot against a vertical band (strictly between below under and above over the
        /// center) and a flat radius. The body radius is added in squares, not as a sum: radius 4
        /// with body radius 1 reaches sqrt(17), about 4.12, not 5.
        /// </summary>
        internal static bool InCircle(Vector3 center, float radius, CharacterBody body, float above = 6f, float below = 4f)
        {
            Vector3 foot = body.footPosition;
            float rise = foot.y - center.y;
            return rise < above && rise > -below && Flat(foot - center).sqrMagnitude <= radius * radius + body.radius * body.radius;
        }

        /// <summary>
        /// Uses the core position and a fixed lower limit of 6. The range adds the body radius to
        /// the radius before squaring, unlike InCircle.
        /// </summary>
        internal static bool InSector(Vector3 apex, Vector3 forward, float radius, float halfAngle, CharacterBody body, float above = 6f)
        {
            Vector3 to = body.corePosition - apex;
            if (to.y > above || to.y < -6f)
            {
                return false;
            }

            to = Flat(to);
            if (to.sqrMagnitude > (radius + body.radius) * (radius + body.radius))
            {
                return false;
            }

            // Anything within 2 units of the apex on the flat counts whatever its bearing, so a
            // target standing on the apex is not lost to an unstable angle.
            return to.sqrMagnitude < 4f || Vector3.Angle(Flat(forward), to) <= halfAngle;
        }

        /// <summary>
        /// A flat rectangle starting at start, running length along forward and halfWidth to each
        /// side, padded on every side by the body radius. With length 10, halfWidth 2 and body
        /// radius 1, a body passes when along lies in (-1, 11) and across is under 3.
        /// </summary>
        internal static bool InStrip(Vector3 start, Vector3 forward, float length, float halfWidth, CharacterBody body, float above = 6f)
        {
            forward = Flat(forward).normalized;
            Vector3 to = body.footPosition - start;
            if (to.y > above || to.y < -4f)
            {
                return false;
            }

            float along = Vector3.Dot(Flat(to), forward);
            // Crossing up with forward gives the sideways axis, so this dot product is the signed
            // sideways offset.
            float across = Mathf.Abs(Vector3.Dot(Flat(to), Vector3.Cross(Vector3.up, forward)));
            return along > -body.radius && along < length + body.radius && across < halfWidth + body.radius;
        }

        /// <summary>
        /// True when no world-layer collider lies between heart and the body's core; trigger
        /// colliders do not block.
        /// </summary>
        internal static bool Exposed(Vector3 heart, CharacterBody body)
        {
            return !Physics.Linecast(heart, body.corePosition, LayerIndex.world.mask, QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// Steps outward 1 unit at a time from 2 toward most, casting 8 units down from 4 above
        /// each point. It stops at the first step with no ground in range, or with ground more than
        /// 2.5 above from, and returns 2 short of it but never under 6. A drop at d = 9 gives 7,
        /// and one at d = 3 gives 6. If most is 2 or less, most is returned.
        /// </summary>
        internal static float Reach(Vector3 from, Vector3 way, float most)
        {
            for (float d = 2f; d < most; d += 1f)
            {
                Vector3 point = from + way * d + Vector3.up * 4f;
                if (!Physics.Raycast(point, Vector3.down, out RaycastHit hit, 8f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore) || hit.point.y > from.y + 2.5f)
                {
                    return Mathf.Max(6f, d - 2f);
                }
            }

            return most;
        }

        /// <summary>
        /// Prefers the motor's mass, then the rigidbody's, then 100.
        /// </summary>
        internal static float Mass(CharacterBody body)
        {
            if (body.characterMotor)
            {
                return body.characterMotor.mass;
            }

            return body.rigidbody ? body.rigidbody.mass : 100f;
        }

        /// <summary>
        /// Returns how many bodies it damaged. Damage is coefficient times the attacker's damage
        /// stat. When already is given, a target whose HealthComponent is in it is skipped and new
        /// targets are added, so reusing one set over many calls hits each target once per attack.
        /// </summary>
        internal static int Hit(CharacterBody attacker, Func<CharacterBody, bool> inside, float coefficient,
                                Func<CharacterBody, Vector3> push, DamageTypeCombo type, float proc = 1f,
                                HashSet<HealthComponent> already = null, GameObject effect = null)
        {
            if (!NetworkServer.active || !attacker)
            {
                return 0;
            }

            // An attacker without a team component strikes as Monster.
            TeamIndex team = attacker.teamComponent ? attacker.teamComponent.teamIndex : TeamIndex.Monster;
            int struck = 0;
            // A single roll is shared by every target of this call, so the whole strike crits or
            // none of it does.
            bool crit = attacker.RollCrit();
            // A snapshot: the kills this makes take bodies off the list while we walk it.
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList.ToArray())
            {
                if (!Foe(body, team) || !inside(body))
                {
                    continue;
                }

                HealthComponent health = body.healthComponent;
                // HashSet.Add returns false for a HealthComponent already present, which is what
                // skips repeat targets.
                if (already != null && !already.Add(health))
                {
                    continue;
                }

                DamageInfo info = new DamageInfo
                {
                    attacker = attacker.gameObject,
                    inflictor = attacker.gameObject,
                    damage = coefficient * attacker.damage,
                    crit = crit,
                    position = body.corePosition,
                    force = push != null ? push(body) : Vector3.zero,
                    procCoefficient = proc,
                    damageType = type,
                    damageColorIndex = DamageColorIndex.Default,
                    inflictedHurtbox = body.mainHurtBox,
                };
                health.TakeDamage(info);
                // Firing the global hit events after TakeDamage lets on-hit item effects react as
                // they would to ordinary attacks.
                GlobalEventManager.instance.OnHitEnemy(info, body.gameObject);
                GlobalEventManager.instance.OnHitAll(info, body.gameObject);
                if (effect)
                {
                    EffectManager.SpawnEffect(effect, new EffectData { origin = body.corePosition, scale = 1.5f }, true);
                }
                struck++;
            }

            return struck;
        }

        /// <summary>
        /// A circle reaching radius above and below as well as outward, with a horizontal push away
        /// from at plus lift. A body exactly over at gets a zero horizontal direction and only the
        /// lift. No dedup set is passed, so each call can hit the same targets again.
        /// </summary>
        internal static int Blast(CharacterBody attacker, Vector3 at, float radius, float coefficient,
                                  float force, float lift, DamageTypeCombo type, float proc = 1f)
        {
            return Hit(attacker, delegate (CharacterBody body) { return InCircle(at, radius, body, radius, radius); },
                       coefficient, delegate (CharacterBody body) { return Flat(body.corePosition - at).normalized * force + Vector3.up * lift; },
                       type, proc);
        }

        /// <summary>
        /// Within 0.1 units on the flat the direction falls back to world forward, so the push
        /// never collapses to lift alone.
        /// </summary>
        internal static Func<CharacterBody, Vector3> Away(Vector3 from, float force, float lift)
        {
            return delegate (CharacterBody body)
            {
                Vector3 way = Flat(body.corePosition - from);
                return (way.sqrMagnitude > 0.01f ? way.normalized : Vector3.forward) * force + Vector3.up * lift;
            };
        }

        internal static void Shake(Vector3 at, float amplitude, float duration, float reach)
        {
            // Frequency is fixed at 22; reach is the radius in which the shake is felt.
            ShakeEmitter.CreateSimpleShakeEmitter(at, new Wave { amplitude = amplitude, frequency = 22f, cycleOffset = 0f }, duration, reach, true);
        }

        /// <summary>
        /// Sweeps a hit sphere along BossVfx.FumaPath over 2.6 s, with t running from 0 as the
        /// share of that time. Until hengeShare it strikes foes near the current point, then it
        /// calls NarutoBossClones.Henge at that point and removes itself. It also ends early once
        /// the owner is dead.
        /// </summary>
        internal class FumaRun : MonoBehaviour
        {
            private const float DurationS = 2.6f;
            private const float Radius = 4f;
            private const float Coefficient = 3f;
            private const float Force = 900f;
            private const float Lift = 300f;

            public CharacterBody owner;
            public Vector3 from;
            public Vector3 far;
            public bool right;
            private float age;
            private bool henged;
            /// <summary>
            /// The outbound set covers t below 0.5 and the inbound set covers the rest, so a target
            /// can be struck once on the way out and once on the way back.
            /// </summary>
            private readonly HashSet<HealthComponent> outbound = new HashSet<HealthComponent>();
            private readonly HashSet<HealthComponent> inbound = new HashSet<HealthComponent>();

            /// <summary>
            /// Begin does not check for the server; on a client the object is destroyed on its
            /// first FixedUpdate, while the visual still plays.
            /// </summary>
            internal static void Begin(CharacterBody owner, Vector3 from, Vector3 far, bool right)
            {
                FumaRun run = new GameObject("NarutoBossFumaRun").AddComponent<FumaRun>();
                run.owner = owner;
                run.from = from;
                run.far = far;
                run.right = right;
                BossVfx.Fuma(from, far, right, DurationS);
            }

            private void FixedUpdate()
            {
                if (!NetworkServer.active || !owner || !owner.healthComponent || !owner.healthComponent.alive)
                {
                    Destroy(gameObject);
                    return;
                }

                age += Time.fixedDeltaTime;
                float t = age / DurationS;
                Vector3 at = BossVfx.FumaPath(from, far, right, t);
                if (t < NarutoBossValues.hengeShare)
                {
                    Hit(owner, delegate (CharacterBody body)
                              {
                                  return (body.corePosition - at).sqrMagnitude < (Radius + body.radius) * (Radius + body.radius);
                              },
                        Coefficient, Away(at, Force, Lift), DamageTypeCombo.GenericUtility, 1f,
                        t < 0.5f ? outbound : inbound, ShippudenAssets.hitSparkEffect);
                }

                // Destroy takes effect later, so the flag keeps Henge from running twice if
                // another fixed step comes first.
                if (!henged && t >= NarutoBossValues.hengeShare)
                {
                    henged = true;
                    NarutoBossClones.Henge(owner, at);
                    Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// A ring expanding at 18 units per second that ends once its front passes 42, about 2.3 s.
        /// It keeps going after the owner dies and stops only when the owner object is gone. The
        /// hit set makes each target take it once.
        /// </summary>
        internal class WaveRun : MonoBehaviour
        {
            private const float Radius = 42f;
            private const float Speed = 18f;
            private const float Coefficient = 2f;
            private const float Force = 1400f;
            private const float Lift = 500f;

            public CharacterBody owner;
            public Vector3 center;
            private float age;
            private readonly HashSet<HealthComponent> hit = new HashSet<HealthComponent>();

            internal static void Begin(CharacterBody owner, Vector3 center)
            {
                WaveRun run = new GameObject("NarutoBossWave").AddComponent<WaveRun>();
                run.owner = owner;
                // The center is placed with BossVfx.Ground before both the visual and the hit test
                // use it.
                run.center = BossVfx.Ground(center, 3f, 25f);
                BossVfx.Wave(run.center, Radius, Speed);
            }

            private void FixedUpdate()
            {
                if (!NetworkServer.active || !owner)
                {
                    Destroy(gameObject);
                    return;
                }

                age += Time.fixedDeltaTime;
                float front = Speed * age;
                if (front > Radius)
                {
                    Destroy(gameObject);
                    return;
                }

                Hit(owner, delegate (CharacterBody body)
                          {
                              Vector3 foot = body.footPosition;
                              // Only bodies whose flat distance from the center is within 1.2 plus
                              // their radius of the front are considered.
                              if (Mathf.Abs(Flat(foot - center).magnitude - front) >= 1.2f + body.radius)
                              {
                                  return false;
                              }

                              Vector3 beneath = BossVfx.Ground(foot, 0.5f, 8f);
                              // A target must be within 1.4 of the ground under it, and that
                              // ground within 10 of the center's height, so jumping over the front
                              // avoids it.
                              return foot.y - beneath.y < 1.4f && Mathf.Abs(beneath.y - center.y) < 10f;
                          },
                    Coefficient, Away(center, Force, Lift), DamageTypeCombo.GenericSpecial, 0.75f, hit);
            }
        }

        /// <summary>
        /// A pool that pulses damage with IgniteOnHit roughly every half second for 8 s, in a
        /// shallow band from 2 below to 2.5 above the ground. With no dedup set, targets take every
        /// pulse.
        /// </summary>
        internal class PuddleRun : MonoBehaviour
        {
            private const float tick = 0.5f;
            private const float Duration = 8f;
            private const float DamageCoefficient = 0.5f;
            private const float ProcCoefficient = 0.2f;

            public CharacterBody owner;
            public Vector3 center;
            public float radius;
            private float age;
            private float next;

            internal static void Begin(CharacterBody owner, Vector3 at, float radius)
            {
                if (!NetworkServer.active || !owner)
                {
                    return;
                }

                PuddleRun run = new GameObject("NarutoBossPuddle").AddComponent<PuddleRun>();
                run.owner = owner;
                run.center = BossVfx.Ground(at, 3f, 25f);
                run.radius = radius;
                BossVfx.Pool(run.center, radius, Duration);
            }

            private void FixedUpdate()
            {
                if (!NetworkServer.active || !owner || age >= Duration)
                {
                    Destroy(gameObject);
                    return;
                }

                age += Time.fixedDeltaTime;
                // next starts at 0, so the first pulse lands on the first fixed step after Begin.
                if (age < next)
                {
                    return;
                }

                next += tick;
                DamageTypeCombo type = DamageTypeCombo.Generic;
                type.damageType |= DamageType.IgniteOnHit;
                Hit(owner, delegate (CharacterBody body) { return InCircle(center, radius, body, 2.5f, 2f); },
                    DamageCoefficient, null, type, ProcCoefficient);
            }
        }

        /// <summary>
        /// Six grinding cuts at 0, 0.2, 0.4, 0.6, 0.8 and 1.0 s pull foes toward the center. At 1.2
        /// s a single burst hits everything inside and throws it outward, then the object removes
        /// itself.
        /// </summary>
        internal class RasenSphereRun : MonoBehaviour
        {
            private const float Radius = 11f;
            private const int Cuts = 6;
            private const float CutInterval = 0.2f;
            private const float GrindCoefficient = 0.25f;
            private const float GrindProcCoefficient = 0.3f;
            private const float BurstStart = 1.2f;
            private const float Coefficient = 5f;
            private const float Force = 3000f;
            private const float Lift = 1200f;

            public CharacterBody owner;
            public Vector3 center;
            private float age;
            private int cuts;

            internal static void Begin(CharacterBody owner, Vector3 at)
            {
                if (!NetworkServer.active || !owner)
                {
                    return;
                }

                RasenSphereRun run = new GameObject("NarutoBossRasenSphere").AddComponent<RasenSphereRun>();
                run.owner = owner;
                run.center = at;
                if (ShippudenAssets.rasenShurikenGrindEffect)
                {
                    EffectManager.SpawnEffect(ShippudenAssets.rasenShurikenGrindEffect, new EffectData { origin = at, scale = Radius }, true);
                }
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenShurikenBurstSoundEvent.index, at, true);
                Shake(at, 2f, 1.2f, 70f);
            }

            private bool Inside(CharacterBody body)
            {
                float reach = Radius + body.radius;
                return (body.corePosition - center).sqrMagnitude < reach * reach;
            }

            private void FixedUpdate()
            {
                if (!NetworkServer.active || !owner)
                {
                    Destroy(gameObject);
                    return;
                }

                age += Time.fixedDeltaTime;
                // A while loop, so one long fixed step still fires every cut whose time has passed
                // instead of skipping some.
                while (cuts < Cuts && age >= CutInterval * cuts)
                {
                    cuts++;
                    Vector3 at = center;
                    int struck = Hit(owner, Inside, GrindCoefficient,
                                     delegate (CharacterBody body)
                                     {
                                         Vector3 way = Flat(at - body.corePosition);
                                         // Inside 1 unit of the center on the flat there is no
                                         // sideways pull, only the lift. Multiplying by mass makes
                                         // heavy and light targets move about alike.
                                         way = way.sqrMagnitude > 1f ? way.normalized * NarutoBossValues.rasenShurikenPull : Vector3.zero;
                                         return (way + Vector3.up * NarutoBossValues.rasenShurikenPullLift) * Mass(body);
                                     }, DamageTypeCombo.GenericSpecial, GrindProcCoefficient);
                    // The hit sound plays on cuts 1, 3 and 5 only, and only when something was
                    // struck.
                    if (struck > 0 && cuts % 2 == 1 && ShippudenAssets.fumaHitSoundEvent)
                    {
                        EffectManager.SimpleSoundEffect(ShippudenAssets.fumaHitSoundEvent.index, center, true);
                    }
                }

                if (age < BurstStart)
                {
                    return;
                }

                // Runs once, because the object is destroyed right after; no dedup set is needed.
                Hit(owner, Inside, Coefficient, Away(center, Force, Lift), DamageTypeCombo.GenericSpecial, 1f);
                if (ShippudenAssets.rasenShurikenBlastEffect)
                {
                    EffectManager.SpawnEffect(ShippudenAssets.rasenShurikenBlastEffect, new EffectData { origin = center, scale = Radius }, true);
                }
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenShurikenBlastSoundEvent.index, center, true);
                Shake(center, 4f, 0.5f, 90f);
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Sits on the boss's own body and, while NarutoBoss.IsFourTails holds and the body is
        /// alive, burns foes within 5 of its core, plus their radius, once per second.
        /// </summary>
        internal class CloakBurn : MonoBehaviour
        {
            private const float BurnS = 1f;
            private const float Radius = 5f;
            private const float BurnCoefficient = 0.3f;
            private const float BurnProcCoefficient = 0.25f;

            private CharacterBody body;
            private float next;

            private void Awake()
            {
                body = GetComponent<CharacterBody>();
            }

            private void FixedUpdate()
            {
                if (!NetworkServer.active || !body || !NarutoBoss.IsFourTails(body) || !body.healthComponent || !body.healthComponent.alive)
                {
                    return;
                }

                // The countdown pauses whenever the guard above fails. Because next starts at 0,
                // the first burn lands on the first eligible step.
                next -= Time.fixedDeltaTime;
                if (next > 0f)
                {
                    return;
                }

                next = BurnS;
                Vector3 core = body.corePosition;
                Hit(body, delegate (CharacterBody victim) { return (victim.corePosition - core).sqrMagnitude < (Radius + victim.radius) * (Radius + victim.radius); },
                    BurnCoefficient, null, DamageTypeCombo.Generic, BurnProcCoefficient);
            }
        }
    }
}
