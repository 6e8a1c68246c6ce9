using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {

    // Kurama dashes along his aim. If an enemy stands in the line he stops by it
    // and strikes, then chains to the nearest foes in the follow-through, striking
    // each in turn, and finally lands at the end of the follow-through. With no
    // enemy in reach he simply dashes as far as the way allows.
    public class KuramaFlash : BaseState, IFormState {

        private const float DashDistance = 15f;
        private const float CorridorRadius = 3f;
        private const float RodRadius = 0.3f;
        private const int MaxTargets = 8;
        private const float DashSpeed = 120f;
        private const float HopMin = 0.07f;
        private const float HopMax = 0.14f;
        private const float StrikeTime = 0.1f;
        private const float ReturnTime = 0.15f;
        private const float StrikeRadius = 2.6f;
        private const float FlashDamage = 2.5f;
        private const float CarryDecay = 4f;

        // Every checkpoint the flash visits, feet — the last one is where it
        // ends. targets[i] is struck where stops[i] lies.
        private readonly List<Vector3> stops = new List<Vector3>();
        private readonly List<HurtBoxReference> targetReferences = new List<HurtBoxReference>();
        private List<HurtBox> targets = new List<HurtBox>();   // in flash order
        private readonly List<float> departAt = new List<float>();
        private readonly List<float> arriveAt = new List<float>();
        private readonly HashSet<HealthComponent> struck = new HashSet<HealthComponent>();
        private Vector3 origin;
        private Vector3 way;           // aim direction
        private float endAt;           // fixedAge the whole flash ends at
        private int departed;          // hops already started
        private int arrived;           // hops already finished
        private Vector3 coreOffset;    // footPosition→core, so arrival is on the target
        private Vector3 facing;        // the way Kurama is turned

        public override void OnEnter() {
            base.OnEnter();
            coreOffset = characterBody.corePosition - characterBody.footPosition;

            if (isAuthority) {
                Pick();

                // A combo ends here, unless Rasenkyugan is the one still running.
                EntityStateMachine weapon = EntityStateMachine.FindByCustomName(gameObject, "Weapon");
                // A missing Weapon machine also cancels the combo.
                if (!weapon || !(weapon.state is Rasenkyugan)) {
                    SkillCancel.CancelCombo(gameObject);
                }
            }
            else {
                // Resolve the authority's picked targets locally.
                targets = targetReferences.Select(reference => reference.ResolveHurtBox()).ToList();
            }

            // Schedule runs on every peer from the same stops and targetReferences (built by Pick
            // on the authority, read in OnDeserialize elsewhere), so every peer lays out the same
            // timeline.
            Schedule();
            facing = new Vector3(way.x, 0f, way.z);

            if (NetworkServer.active) {
                // endAt is measured from entering the state, so it serves directly as the
                // duration; the 0.2 covers the tail.
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, endAt + 0.2f);
            }

            LaunchFlight.Begin(characterBody, true);
            StormVoice.Say(gameObject, NarutoVoiceLines.KuramaDash, 0.6f, false);
        }

        // Plans the stops: the first enemy in the aimed line, then the nearest
        // foes in the follow-through beyond it, and the landing point at its end.
        private void Pick() {
            origin = characterBody.footPosition;
            Ray aim = GetAimRay();
            way = aim.direction.sqrMagnitude > 0.001f ? aim.direction.normalized : transform.forward;

            Vector3 center = characterBody.corePosition;
            float distance = Reach(center, way, DashDistance);
            // Wide enough to hold both the aimed line and the whole follow-through. At full reach
            // the radius is 15 + 15 + 3 + 10 = 43.
            List<HurtBox> ahead = Enemies(center, distance + DashDistance + CorridorRadius + 10f);
            HurtBox picked = null;
            float pickedDepth = float.MaxValue;

            // The nearest body in front of Kurama: within reach, close to the
            // line, and with no wall in between.
            foreach (HurtBox candidate in ahead) {
                CharacterBody body = candidate.healthComponent.body;
                Vector3 offset = body.corePosition - center;
                float depth = Vector3.Dot(offset, way);
                // A body counts when its rim, not its core, is within reach.
                if (depth < 0f || depth > distance + body.radius) continue;
                if (depth >= pickedDepth) continue;
                Vector3 lateral = offset - way * depth;
                if (lateral.magnitude > body.radius + KuramaStaticValues.flashBumpWidth) continue;
                // Walls are tested only up to the body's near rim. Max keeps the length at zero or
                // more when Kurama stands inside that radius.
                if (!Clear(center, center + way * Mathf.Max(0f, depth - body.radius))) continue;
                picked = candidate;
                pickedDepth = depth;
            }

            // No one in the line: dash as far as the way allows.
            if (!picked) {
                // Without a target the plan is a single landing stop, and targetReferences stays
                // empty.
                stops.Add(Grounded(center + way * distance - coreOffset));
                return;
            }

            Vector3 at = center;
            AddTarget(picked, ref at);

            // The follow-through runs on from the struck body, flattened to the
            // aim's horizontal direction where there is one.
            Vector3 reach = picked.healthComponent.body.corePosition;
            Vector3 flatAim = new Vector3(way.x, 0f, way.z);
            // The horizontal part exceeds 0.5 only when the aim is less than 60° from level.
            // Steeper aims sweep along the full 3D aim.
            bool flat = flatAim.magnitude > 0.5f;
            Vector3 sweep = flat ? flatAim.normalized : way;
            float reachTail = Reach(reach, sweep, DashDistance);

            // Other bodies inside a cone widening along the follow-through, in
            // clear sight of the struck body.
            List<HurtBox> behind = new List<HurtBox>();
            foreach (HurtBox candidate in ahead) {
                if (candidate == picked) continue;
                CharacterBody body = candidate.healthComponent.body;
                Vector3 offset = body.corePosition - reach;
                // On a flat sweep, bodies more than 8 above or below the struck core are ignored.
                if (flat && Mathf.Abs(offset.y) > KuramaStaticValues.flashConeHeight) continue;
                Vector3 measured = flat ? new Vector3(offset.x, 0f, offset.z) : offset;
                float alongSweep = Vector3.Dot(measured, sweep);
                if (alongSweep < -KuramaStaticValues.flashConeBack || alongSweep > reachTail + body.radius) continue;
                // The allowed sideways spread grows with distance along the sweep. At 10 ahead
                // with radius 1 it is 3 + 3.5 + 1 = 7.5.
                float maxLateral = KuramaStaticValues.flashConeWidth + KuramaStaticValues.flashConeSpread * Mathf.Max(0f, alongSweep) + body.radius;
                Vector3 lateral = measured - sweep * alongSweep;
                if (lateral.magnitude > maxLateral) continue;
                if (!Clear(reach, body.corePosition)) continue;
                behind.Add(candidate);
            }

            Vector3 from = reach;
            // MaxTargets counts the first picked body too, so at most seven are chained behind it.
            while (behind.Count > 0 && targets.Count < MaxTargets) {
                // Greedy chain: always the body nearest the last one actually struck. When
                // AddTarget fails, from stays put and that candidate is dropped for good.
                HurtBox next = behind.OrderBy(hurtBox => (hurtBox.healthComponent.body.corePosition - from).sqrMagnitude).First();
                behind.Remove(next);
                if (AddTarget(next, ref at)) {
                    from = next.healthComponent.body.corePosition;
                }
            }

            // He follows through past the last body, stopping short of any wall.
            Vector3 tailEnd = reach + sweep * reachTail;
            Vector3 advance = tailEnd - at;
            float length = advance.magnitude;
            if (length > 0.1f && Physics.SphereCast(at, RodRadius, advance / length, out RaycastHit hit, length, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                tailEnd = at + (advance / length) * Mathf.Max(0f, hit.distance - RodRadius);
            // A flat follow-through may drop onto ground up to 12 below; an aimed one snaps only
            // within the default 1.2.
            stops.Add(flat ? Grounded(tailEnd - coreOffset, 12f) : Grounded(tailEnd - coreOffset));
        }

        // How far one can go from along the direction before hitting the world.
        private static float Reach(Vector3 from, Vector3 direction, float distance) {
            if (Physics.SphereCast(from, 0.4f, direction, out RaycastHit hit, distance, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                return Mathf.Max(0f, hit.distance - RodRadius);
            return distance;
        }

        // One live hostile HurtBox per body within distance of center, nearest first.
        private List<HurtBox> Enemies(Vector3 center, float distance) {
            BullseyeSearch search = new BullseyeSearch {
                teamMaskFilter = TeamMask.GetEnemyTeams(GetTeam()),
                filterByLoS = false,
                searchOrigin = center,
                searchDirection = way,
                sortMode = BullseyeSearch.SortMode.Distance,
                maxDistanceFilter = distance,
                maxAngleFilter = 180f
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(gameObject);

            List<HurtBox> results = new List<HurtBox>();
            HashSet<HealthComponent> seen = new HashSet<HealthComponent>();
            foreach (HurtBox result in search.GetResults()) {
                HealthComponent health = result ? result.healthComponent : null;
                if (!health || !health.alive || !health.body) continue;
                if (seen.Contains(health)) continue;
                seen.Add(health);
                results.Add(result);
            }
            return results;
        }

        // Registers target as the next body struck, with a grounded stop beside
        // it; at moves on to that stop's core. False when there is no clear line to it.
        private bool AddTarget(HurtBox target, ref Vector3 at) {
            Vector3 stop = StopBy(at, target.healthComponent.body);
            if (!Clear(at, stop)) return false;
            targets.Add(target);
            targetReferences.Add(HurtBoxReference.FromHurtBox(target));
            stops.Add(Grounded(stop - coreOffset));
            // The next leg starts from the grounded stop, where the body will really be, not from
            // the raw rim point.
            at = stops[stops.Count - 1] + coreOffset;
            return true;
        }

        // The core position just off the enemy's rim on the side facing from,
        // falling back to the aim or the body's forward when straight above it.
        private Vector3 StopBy(Vector3 from, CharacterBody enemy) {
            Vector3 direction = enemy.corePosition - from; direction.y = 0f;
            if (direction.sqrMagnitude < 0.01f) direction = new Vector3(way.x, 0f, way.z);
            if (direction.sqrMagnitude < 0.01f) direction = transform.forward;
            // The stop sits one unit outside the rim. For a radius of 1.5 it is 2.5 from the
            // enemy's core, horizontally.
            return enemy.corePosition - direction.normalized * (enemy.radius + KuramaStaticValues.flashStandOff);
        }

        private static bool Clear(Vector3 from, Vector3 to) {
            Vector3 delta = to - from;
            float distance = delta.magnitude;
            // Spans under 0.1 count as clear, which also keeps the division below from using a
            // near-zero length.
            return distance < 0.1f || !Physics.SphereCast(from, RodRadius, delta / distance, out _, distance, LayerIndex.world.mask, QueryTriggerInteraction.Ignore);
        }

        // The ground under feet if there is any within below, otherwise feet exactly.
        private static Vector3 Grounded(Vector3 feet, float below = 1.2f) {
            // The ray starts one unit above feet, so ground up to one unit higher is also found.
            if (Physics.Raycast(feet + Vector3.up, Vector3.down, out RaycastHit hit, below + 1f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                return hit.point;
            return feet;
        }

        // How long one hop takes at dash speed, clamped so a short hop neither
        // blinks nor drags.
        private static float HopTime(Vector3 from, Vector3 to) {
            // Example: 6 / 120 = 0.05 rises to 0.07; 30 / 120 = 0.25 drops to 0.14.
            return Mathf.Clamp((to - from).magnitude / DashSpeed, HopMin, HopMax);
        }

        // Lays the hops out on the clock, back to back, with a pause after each
        // strike and a short return at the end.
        private void Schedule() {
            float time = 0f;
            Vector3 at = origin;
            for (int i = 0; i < stops.Count; i++) {
                departAt.Add(time);
                time += HopTime(at, stops[i]);
                arriveAt.Add(time);
                // Only the first targetReferences.Count stops are strikes and get the pause; the
                // final stop is the landing. Example: a target 6 away takes 0.07 (6/120 clamped
                // up), plus 0.1 to strike, gives 0.17; a 12-long landing hop adds 0.1, giving
                // 0.27; the return brings endAt to 0.42.
                if (i < targetReferences.Count) time += StrikeTime;
                at = stops[i];
            }
            endAt = time + ReturnTime;
        }

        private Vector3 FeetAt(float time) {
            Vector3 at = origin;
            for (int i = 0; i < stops.Count; i++) {
                if (time < arriveAt[i]) {
                    float progress = Mathf.InverseLerp(departAt[i], arriveAt[i], time);
                    return Vector3.Lerp(at, stops[i], progress);
                }
                // Holds at the stop through the strike pause, until the next hop departs.
                if (i + 1 < stops.Count && time < departAt[i + 1]) return stops[i];
                at = stops[i];
            }
            // Past the last arrival the body stays on the landing stop.
            return stops.Count > 0 ? stops[stops.Count - 1] : origin;
        }

        public override void FixedUpdate() {
            base.FixedUpdate();

            while (departed < stops.Count && fixedAge >= departAt[departed]) Depart(departed++);
            while (arrived < stops.Count && fixedAge >= arriveAt[arrived]) Arrive(arrived++);

            if (characterDirection && facing.sqrMagnitude > 0.01f)
                characterDirection.forward = facing.normalized;

            // The authority moves the body along the planned path.
            if (isAuthority && characterMotor && stops.Count > 0) {
                Vector3 feet = FeetAt(fixedAge);
                characterMotor.Motor.SetPosition(feet + (transform.position - characterBody.footPosition), false);
                // Zeroed each tick so gravity and input cannot pull the body off the planned path.
                characterMotor.velocity = Vector3.zero;
                characterMotor.moveDirection = Vector3.zero;
            }

            // Only the authority ends the state; other peers follow the networked state change.
            if (isAuthority && fixedAge >= endAt) outer.SetNextStateToMain();
        }

        // One hop starting: the streak from its start to its stop, the flash,
        // and Kurama turned toward the body ahead.
        private void Depart(int i) {
            Vector3 a = (i == 0 ? origin : stops[i - 1]) + coreOffset;
            Vector3 b = stops[i] + coreOffset;

            KuramaFlashStreak.Draw(a, b, arriveAt[i] - departAt[i]);

            if (KuramaContent.flashEffect) {
                EffectManager.SpawnEffect(KuramaContent.flashEffect, new EffectData {
                    origin = a,
                    scale = 0.7f
                }, false);
            }
            Util.PlaySound(KuramaSounds.flash, gameObject);

            // Faces the live body when there is one, otherwise along the hop.
            Vector3 seen = i < targets.Count && Alive(targets[i])
                ? targets[i].healthComponent.body.corePosition - a
                : b - a;
            seen.y = 0f;
            if (seen.sqrMagnitude > 0.01f) facing = seen.normalized;

            PlayCrossfade("FullBody, Override", "KcmFlash", 0.03f);
        }

        private static bool Alive(HurtBox target) {
            return target && target.healthComponent && target.healthComponent.alive && target.healthComponent.body;
        }

        // One hop finishing: at a target's stop Kurama faces it and strikes
        // (damage on the server); the last stop without a body is the landing.
        private void Arrive(int i) {
            // Any index past the references is the landing stop.
            if (i >= targetReferences.Count) {
                Vector3 end = stops[i] + coreOffset;

                if (KuramaContent.flashEffect) {
                    EffectManager.SpawnEffect(KuramaContent.flashEffect, new EffectData {
                        origin = end,
                        scale = 1f
                    }, false);
                }
                Util.PlaySound(KuramaSounds.flashEnd, gameObject);

                PlayCrossfade("FullBody, Override", "KcmFlashEnd", "Roll.playbackRate", 0.45f, 0.03f);
                return;
            }

            CharacterBody target = i < targets.Count && Alive(targets[i]) ? targets[i].healthComponent.body : null;
            // With the target dead or unresolved, the strike centres 1.5 ahead of the stop.
            Vector3 seat = target ? target.corePosition : stops[i] + coreOffset + facing * 1.5f;

            // Face the body struck now, not wherever the flight left him.
            Vector3 toward = seat - (stops[i] + coreOffset);
            toward.y = 0f;
            if (toward.sqrMagnitude > 0.01f) facing = toward.normalized;

            PlayCrossfade("FullBody, Override", "KcmFlashStrike", "Roll.playbackRate", 0.3f, 0.02f);
            Util.PlaySound(ShippudenSounds.comboFinisherHit, gameObject);

            // Clamped so the effect scale stays between 1.4 and 4.2.
            float seatRadius = target ? Mathf.Clamp(target.radius, 1f, 3f) : 1f;
            if (KuramaContent.flashEffect) {
                EffectManager.SpawnEffect(KuramaContent.flashEffect, new EffectData {
                    origin = seat,
                    scale = 1.4f * seatRadius
                }, false);
            }
            if (ShippudenAssets.hitSparkEffect) {
                EffectManager.SpawnEffect(ShippudenAssets.hitSparkEffect, new EffectData {
                    origin = seat,
                    scale = seatRadius
                }, false);
            }

            if (NetworkServer.active) Strike(seat, target, i);
        }

        // Hits the body at this stop plus anyone else within reach of the seat —
        // but never the targets still due a strike later in the flight, so none
        // is knocked away before the flash reaches them.
        private void Strike(Vector3 center, CharacterBody enemy, int index) {
            // Bodies still due their own strike are left out of this splash.
            HashSet<HealthComponent> pending = new HashSet<HealthComponent>();
            for (int i = index + 1; i < targets.Count; i++) {
                if (targets[i] && targets[i].healthComponent) pending.Add(targets[i].healthComponent);
            }

            List<HurtBox> seats = new List<HurtBox>();
            if (enemy && enemy.mainHurtBox) seats.Add(enemy.mainHurtBox);

            // entityPrecise with Collide is needed to reach hurtbox colliders, which are triggers.
            if (UnityEngine.Physics.OverlapSphere(center, StrikeRadius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide) is Collider[] near) {
                foreach (Collider area in near) {
                    HurtBox hurtBox = area.GetComponent<HurtBox>();
                    if (!hurtBox || !hurtBox.healthComponent || pending.Contains(hurtBox.healthComponent)) continue;
                    // One hurtbox per health component, so no body is counted twice in one strike.
                    if (seats.Any(other => other.healthComponent == hurtBox.healthComponent)) continue;
                    seats.Add(hurtBox);
                }
            }

            // The strike rolled once, so every body in it lands — or misses — together.
            bool crit = RollCrit();
            foreach (HurtBox seat in seats) {
                HealthComponent health = seat.healthComponent;
                if (!health || !health.alive || health.gameObject == gameObject) continue;
                // struck spans the whole flash, so a body caught in an earlier splash is not hit
                // again.
                if (struck.Contains(health)) continue;
                if (!FriendlyFireManager.ShouldDirectHitProceed(health, GetTeam())) continue;
                struck.Add(health);

                DamageInfo info = new DamageInfo {
                    attacker = gameObject,
                    inflictor = gameObject,
                    damage = FlashDamage * damageStat,
                    crit = crit,
                    procCoefficient = 1f,
                    position = seat.transform.position,
                    damageColorIndex = DamageColorIndex.Default,
                    damageType = DamageTypeCombo.GenericUtility,
                    force = facing * 600f + Vector3.up * 200f,
                    inflictedHurtbox = seat
                };
                health.TakeDamage(info);
                // TakeDamage alone does not run on-hit item effects; these two calls do.
                GlobalEventManager.instance.OnHitEnemy(info, health.gameObject);
                GlobalEventManager.instance.OnHitAll(info, health.gameObject);
            }
        }

        public override void OnExit() {
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
            // Leaves at most 4 units per second of horizontal drift along the aim.
            if (isAuthority && characterMotor) characterMotor.velocity = new Vector3(way.x, 0f, way.z) * CarryDecay;
            base.OnExit();
        }

        // The planned path and targets go out with the state.
        public override void OnSerialize(NetworkWriter writer) {
            // The write order must match OnDeserialize field for field.
            base.OnSerialize(writer);
            writer.Write(origin);
            writer.Write(way);
            writer.Write(stops.Count);
            foreach (Vector3 stop in stops) writer.Write(stop);
            writer.Write(targetReferences.Count);
            foreach (HurtBoxReference reference in targetReferences) reference.Write(writer);
        }

        public override void OnDeserialize(NetworkReader reader) {
            base.OnDeserialize(reader);
            origin = reader.ReadVector3();
            // Remote peers need way for facing and for the exit drift.
            way = reader.ReadVector3();
            stops.Clear();
            int stopCount = reader.ReadInt32();
            for (int i = 0; i < stopCount; i++) stops.Add(reader.ReadVector3());
            targetReferences.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++) {
                HurtBoxReference reference = new HurtBoxReference();
                reference.Read(reader);
                targetReferences.Add(reference);
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority() {
            // The flash must land once started; only death interrupts it.
            return InterruptPriority.Death;
        }
    }
}
