/*
 * Boss attack states, each running as an entity state whose FixedUpdate walks through phases
 * marked by bool flags and fixedAge timestamps. Damage, effects and clone summoning run only where
 * NetworkServer.active is true, while most ends of an attack (the return to the main state) are
 * taken on the authority. BossRendan hands a caught target to BossRendanKicks, which hands it to
 * BossHeelDrop, passing the target, center and path values, which are also written in OnSerialize
 * so other peers can rebuild the state. Each state calls Release in OnExit and destroys any orb or
 * helper clone it spawned.
 */
using AK.Wwise;
using EntityStates;
using HG;
using KinematicCharacterController;
using KizunaMod;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    /// <summary>
    /// Forms a Rasengan orb, dashes along a line fixed at entry, and on contact drills the foe
    /// before bursting, or bursts at the end of the run on a miss. The phases are forming (no
    /// flags), charging, drilling and bursting; FixedUpdate tests them from last to first, so a
    /// later flag always wins.
    /// </summary>
    public class BossBigRasengan : BossState, IRasenganCast
    {
        /// <summary>
        /// Local scale at which the orb mesh spans 4 units; it stays 1 when no orb is made.
        /// </summary>
        float orbFull = 1f;
        Vector3 direction;
        Vector3 start;
        Vector3 end;
        /// <summary>
        /// Length of the dash from start, capped through BossStrike.Reach at bigMaxRun.
        /// </summary>
        float run;
        bool charging;
        bool drilling;
        bool bursting;
        /// <summary>
        /// chargeAt, drillAt and burstAt hold the fixedAge at which each phase began, and later
        /// phases are timed from them.
        /// </summary>
        float chargeAt;
        float drillAt;
        float burstAt;
        /// <summary>
        /// Drill blows dealt so far, compared against bigDrillTicks.
        /// </summary>
        int ticks;
        Vector3 drillPoint;
        GameObject orb;
        ScenicClone helper;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody prey = TargetBody;
            // With no target the boss aims 20 units straight ahead.
            Vector3 aim = prey ? prey.footPosition : base.characterBody.footPosition + Forward * 20f;
            direction = BossStrike.Flat(aim - base.characterBody.footPosition);
            // A flattened aim shorter than 0.1 units, for a target right above or below, falls
            // back to Forward so normalizing never divides by near zero.
            direction = direction.sqrMagnitude > 0.01f ? direction.normalized : Forward;
            Face(base.characterBody.footPosition + direction);
            // start, run and end are fixed here, so the dash does not follow a target that moves
            // during the windup.
            start = base.characterBody.footPosition;
            run = Reach(start, direction);
            end = start + direction * run;
            Play("BossBigForm", NarutoBossValues.bigFormTime, 0.08f, "RasenganForm");
            // The helper clone is removed when charging begins or, if the state is cut short, in
            // OnExit.
            helper = ScenicClone.Spawn(base.GetModelTransform(), "BossBigFormClone", 1.5f, 0.46666667f, 0f);
            Util.PlaySound(ShippudenSounds.rasenganForm, base.gameObject);
            Say(NarutoVoiceLines.Rasengan, false);
            // The orb grows from a fifth of its full size while the boss gathers it
            Transform point = Child("RasenganPoint");
            if (point && ShippudenAssets.rasenganOrbPrefab)
            {
                // Parented to the hand point so the orb moves with the animation.
                orb = UnityEngine.Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, point);
                orb.transform.localPosition = Vector3.zero;
                orb.transform.localRotation = Quaternion.identity;
                // Scale is reset to one before the bounds are read, so the measured width is the
                // mesh at unit scale.
                orb.transform.localScale = Vector3.one;
                Renderer mesh = orb.GetComponentInChildren<MeshRenderer>();
                // Clamped to at least 0.01 so the division below cannot blow up; for a mesh 0.5
                // wide, orbFull is 8 and the orb starts at 1.6.
                float extent = mesh ? Mathf.Max(0.01f, mesh.bounds.size.x) : 1f;
                orbFull = 4f / extent;
                orb.transform.localScale = Vector3.one * orbFull * 0.2f;
                // The true argument also takes inactive lights, so each light on the orb is
                // widened and brightened.
                foreach (Light light in orb.GetComponentsInChildren<Light>(true))
                {
                    light.range *= 3f;
                    light.intensity *= 2f;
                }
            }
        }

        static float Reach(Vector3 from, Vector3 way) => BossStrike.Reach(from, way, NarutoBossValues.bigMaxRun);

        public override void Update()
        {
            base.Update();
            // Grows the orb per frame from a fifth to full scale over bigFormTime, so halfway
            // through it is at 0.6 of orbFull; once charging starts it is no longer touched and
            // keeps its last scale.
            if (orb && !charging)
                orb.transform.localScale = Vector3.one * orbFull *
                    Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(age / NarutoBossValues.bigFormTime));
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (bursting)
            {
                Hold();
                // After the burst the boss waits bigRest seconds, then the authority returns to
                // the main state.
                if (isAuthority && fixedAge - burstAt >= NarutoBossValues.bigRest)
                    outer.SetNextStateToMain();
                return;
            }
            if (drilling)
            {
                Hold();
                // Four blows across the 0.8 s before the burst
                const float interval = 0.2f;
                // The while loop catches up when one step covers several intervals; tick k fires
                // once 0.2·k seconds have passed since drillAt, so the first blow lands on the
                // step contact is made, then at 0.2, 0.4 and 0.6 if bigDrillTicks is 4.
                while (ticks < NarutoBossValues.bigDrillTicks && fixedAge - drillAt >= interval * ticks)
                {
                    ticks++;
                    if (NetworkServer.active)
                    {
                        // Copied to a local so the lambda captures a fixed point.
                        Vector3 point = drillPoint;
                        BossStrike.Hit(base.characterBody,
                            body => (body.corePosition - point).sqrMagnitude < 16f, NarutoBossValues.bigDrillDamage, null,
                            DamageTypeCombo.GenericSecondary, 0.5f, null,
                            ShippudenAssets.hitSparkEffect);
                        EffectManager.SimpleSoundEffect(ShippudenAssets.comboHitSoundEvent.index, point, true);
                    }
                }
                // After bigDrillTime the drill ends in a caught burst at the drill point.
                if (fixedAge - drillAt >= NarutoBossValues.bigDrillTime)
                    Burst(drillPoint, true);
                return;
            }
            if (!charging)
            {
                Hold();
                // The forming phase ends at bigFormTime, when the dash animation and sound start
                // and the helper clone goes away.
                if (fixedAge >= NarutoBossValues.bigFormTime)
                {
                    charging = true;
                    chargeAt = fixedAge;
                    if (helper)
                        helper.Vanish(true);
                    Play("BossBigDash", 0.4f, 0.05f, "RasenganDash");
                    Util.PlaySound(ShippudenSounds.rasenganDash, base.gameObject);
                }
                return;
            }
            // Distance covered since the dash began at bigSpeed; the position below is clamped to
            // run while travel keeps growing.
            float travel = (fixedAge - chargeAt) * NarutoBossValues.bigSpeed;
            Vector3 along = start + direction * Mathf.Min(travel, run);
            PlaceFeet(BossVfx.Ground(along, 3f, 6f));
            // Point the orb rides at: 2.4 units above the feet and the body radius plus 2 units
            // ahead along the dash.
            Vector3 ride = along + Vector3.up * 2f * 1.2f + direction * (base.characterBody.radius + 2f);
            // Contact is judged only on the authority, which then switches to drilling at the orb
            // point.
            if (isAuthority && TouchesFoe(ride))
            {
                drilling = true;
                drillAt = fixedAge;
                drillPoint = ride;
                Play("BossBigDrill", 2.2f, 0.05f, "RasenganHit");
                return;
            }
            // Reaching the end of the run without contact bursts where the orb is, as a miss.
            if (travel >= run)
                Burst(ride, false);
        }

        /// <summary>
        /// True when any foe's core is within 2.8 units plus that foe's radius of the orb; a foe of
        /// radius 1 counts under 3.8 units.
        /// </summary>
        bool TouchesFoe(Vector3 ball)
        {
            TeamIndex own = GetTeam();
            float reach = 2.8f;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
                if (BossStrike.Foe(body, own) &&
                    (body.corePosition - ball).sqrMagnitude < (reach + body.radius) * (reach + body.radius))
                    return true;
            return false;
        }

        /// <summary>
        /// bursting and burstAt are set before the server check, so every peer enters the resting
        /// phase; damage, knockback, blast effect and shake come only from the server. A caught
        /// burst uses bigBurstDamage, a miss bigMissDamage and the miss animation.
        /// </summary>
        void Burst(Vector3 at, bool caught)
        {
            bursting = true;
            burstAt = fixedAge;
            if (!caught)
                Play("BossBigMiss", 0.8f, 0.05f, "RasenganMiss");
            if (orb)
                UnityEngine.Object.Destroy(orb);
            if (!NetworkServer.active)
                return;
            BossStrike.Hit(base.characterBody,
                body => (body.corePosition - at).sqrMagnitude <
                    (NarutoBossValues.bigBurstRadius + body.radius) * (NarutoBossValues.bigBurstRadius + body.radius), caught ? NarutoBossValues.bigBurstDamage : NarutoBossValues.bigMissDamage,
                BossStrike.Away(at, NarutoBossValues.bigBurstForce, NarutoBossValues.bigBurstLift), DamageTypeCombo.GenericSecondary, 1f, null, null);
            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect,
                    new EffectData { origin = at, scale = 10f }, true);
            EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, at, true);
            BossStrike.Shake(at, 3f, 0.50f, 60f);
        }

        /// <summary>
        /// Removes the orb and helper clone even when the state ends early.
        /// </summary>
        public override void OnExit()
        {
            if (orb)
                UnityEngine.Object.Destroy(orb);
            if (helper)
                helper.Vanish(true);
            Release(0.2f);
            base.OnExit();
        }

        /// <summary>
        /// Only a Death-priority state can interrupt the attack.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    // Kneels, then leaps onto the target and lands with a blast
    public class BossCatapult : BossState
    {
        /// <summary>
        /// Passed to the helper clone and to the leap plan; the helper also stands 3 units (1.2 ×
        /// 2.5) behind the model.
        /// </summary>
        const float clipBehind = 1.2f;

        KizunaLeap leap;
        ScenicClone helper;
        bool flying;
        bool landed;
        float flyAt;
        float landedAt;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody prey = TargetBody;
            if (prey)
                Face(prey.footPosition);
            Play("BossKneel", NarutoBossValues.catapultWindup, 0.1f, "Land");
            Util.PlaySound(ShippudenSounds.rasenganForm, base.gameObject);
            StormVoice.Say(base.gameObject, NarutoVoiceLines.Grunt, 0.6f, false);
            Transform root = GetModelTransform();
            // The seal clip's length is divided by 0.9, giving the helper slightly longer than the
            // clip.
            helper = ScenicClone.Spawn(root, "CloneSeal",
                clipBehind, ShippudenAnimator.ClipLength("CloneSeal") / 0.9f, 0f);
            if (helper && root) helper.transform.position = root.position - Forward * clipBehind * 2.5f;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Phases run windup, flight, landed; each peer advances them from its own fixedAge.
            if (landed)
            {
                Hold();
                if (isAuthority && fixedAge - landedAt >= NarutoBossValues.catapultRest)
                    outer.SetNextStateToMain();
                return;
            }
            if (!flying)
            {
                Hold();
                if (fixedAge >= NarutoBossValues.catapultWindup)
                    Launch();
                return;
            }
            // Fraction of the planned leap done, clamped to 0..1, used to sample the arc from
            // KizunaLeap.
            float progress = Mathf.Clamp01((fixedAge - flyAt) / leap.Duration);
            PlaceFeet(leap.At(progress));
            // Lands at the end of the arc, or early when the authority finds a foe in reach.
            if (progress >= 1f || (isAuthority && Touches()))
                Land();
        }

        void Launch()
        {
            flying = true;
            flyAt = fixedAge;
            Vector3 from = base.characterBody.footPosition;
            CharacterBody prey = TargetBody;
            // With no target it leaps 30 units ahead.
            Vector3 to = prey ? prey.footPosition : from + Forward * 60f * 0.5f;
            Vector3 flat = BossStrike.Flat(to - from);
            // Clamps the horizontal distance to catapultMaxRun in the same direction; a target 50
            // units away with a limit of 40 gives a point 40 units along, at the boss's own height
            // before grounding.
            if (flat.magnitude > NarutoBossValues.catapultMaxRun)
                to = from + flat.normalized * NarutoBossValues.catapultMaxRun;
            Vector3 go = Short(from, BossVfx.Ground(to, 6f, 30f));
            Face(go);
            leap = KizunaLeap.Plan(from, go, NarutoBossValues.catapultSpeed, 0.35f, clipBehind, NarutoBossValues.catapultHop);
            Play("BossBigDash", leap.Duration, 0.05f, "RasenganDash");
            Util.PlaySound(ShippudenSounds.rasenganDash, base.gameObject);
            if (helper)
                helper.Vanish(true);
            // ForceUnground lets the authority's motor leave the ground at takeoff.
            if (isAuthority && characterMotor)
                characterMotor.Motor.ForceUnground(0.2f);
        }

        /// <summary>
        /// True when any foe is within the boss radius plus 1.5 units plus that foe's radius,
        /// measured core to core.
        /// </summary>
        bool Touches()
        {
            TeamIndex own = GetTeam();
            float reach = base.characterBody.radius + 1.5f;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
                if (BossStrike.Foe(body, own) &&
                    (body.corePosition - base.characterBody.corePosition).sqrMagnitude
                        < (reach + body.radius) * (reach + body.radius))
                    return true;
            return false;
        }

        void Land()
        {
            landed = true;
            landedAt = fixedAge;
            Play("Land", 0.45f, 0.05f, "BufferEmpty");
            Util.PlaySound(ShippudenSounds.diveKickLand, base.gameObject);
            // Landing animation and sound play on every peer; the blast, effect and shake only on
            // the server.
            if (!UnityEngine.Networking.NetworkServer.active)
                return;
            Vector3 at = base.characterBody.footPosition;
            BossStrike.Blast(base.characterBody, at, NarutoBossValues.catapultRadius, NarutoBossValues.catapultDamage, NarutoBossValues.catapultForce, NarutoBossValues.catapultLift, DamageTypeCombo.GenericUtility, 1f);
            if (ShippudenAssets.impactEffect)
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect,
                    new EffectData { origin = at, scale = 7f }, true);
            EffectManager.SimpleSoundEffect(ShippudenAssets.comboFinisherHitSoundEvent.index, at, true);
            BossStrike.Shake(at, 2.5f, 0.35f, 50f);
        }

        public override void OnExit()
        {
            if (helper) helper.Vanish(true);
            Release(0.15f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    // Four clones are summoned in a ring around the target; if the target is still inside when the
    // seal ends and all four stand, the kicks follow
    public class BossRendan : BossState
    {
        /// <summary>
        /// Number of clones placed, and also the number that must still be alive for the catch.
        /// </summary>
        const int ringClones = 4;

        /// <summary>
        /// Clones summoned for the ring; Decide prunes the dead ones before counting.
        /// </summary>
        readonly List<CharacterBody> ring = new List<CharacterBody>();
        Vector3 center;
        bool decided;
        bool caught;
        float decidedAt;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody prey = TargetBody;
            center = BossVfx.Ground(prey ? prey.footPosition : base.characterBody.footPosition + Forward * 8f,
                3f, 10f);
            Face(center);
            Play("BossSeal", NarutoBossValues.rendanWindow, 0.1f, "ShadowSeal");
            Say(NarutoVoiceLines.Finisher, true);
            if (!NetworkServer.active)
                return;
            // A random phase rotates the ring; with phase 30 the clones stand at 30, 120, 210 and
            // 300 degrees.
            float phase = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < ringClones; i++)
            {
                float angle = (phase + 360f * i / ringClones) * Mathf.Deg2Rad;
                Vector3 spot = BossVfx.Ground(center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * NarutoBossValues.rendanRadius,
                    4f, 10f);
                Vector3 facing = BossStrike.Flat(center - spot);
                CharacterBody clone = NarutoBossClones.Summon(base.characterBody, spot, facing, BossCloneRole.Role.Ring, 1f);
                // A failed summon is skipped, leaving fewer than ringClones in the list, so the
                // catch can then not succeed.
                if (!clone)
                    continue;
                ShadowClones.Puff(clone.corePosition, 1.2f);
                EntityStateMachine machine = EntityStateMachine.FindByCustomName(clone.gameObject, "Body");
                if (machine)
                    machine.SetInterruptState(new BossCloneStand { anchor = spot, facing = facing.normalized, ring = true },
                        InterruptPriority.Death);
                ring.Add(clone);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            // The decision is made once when the seal window ends; only the server runs Decide,
            // and other peers stop here.
            if (!decided && fixedAge >= NarutoBossValues.rendanWindow)
            {
                decided = true;
                decidedAt = fixedAge;
                if (NetworkServer.active)
                    Decide();
                else
                    return;
            }
            if (!NetworkServer.active || !decided)
                return;
            // A catch moves straight on to the kicks with the same target and center; otherwise
            // the server waits 0.6 s before returning to the main state.
            if (caught)
                outer.SetNextState(new BossRendanKicks { target = target, center = center });
            else if (fixedAge - decidedAt >= 0.6f)
                outer.SetNextStateToMain();
        }

        void Decide()
        {
            CharacterBody prey = TargetBody;
            // Destroyed or dead clones are dropped, so killing one clone during the seal breaks
            // the ring.
            ring.RemoveAll(clone => !clone || !clone.healthComponent || !clone.healthComponent.alive);
            // The target must be alive, within rendanRadius of the center on the ground plane, and
            // less than 5 units above the center.
            bool caught = prey && prey.healthComponent && prey.healthComponent.alive &&
                BossStrike.Flat(prey.footPosition - center).magnitude <= NarutoBossValues.rendanRadius &&
                prey.footPosition.y - center.y < 5f;
            this.caught = caught && ring.Count == ringClones;
            // The ring clones vanish either way
            foreach (CharacterBody clone in ring)
                if (clone.master)
                {
                    ShadowClones.Puff(clone.corePosition, 1.2f);
                    clone.master.TrueKill();
                }
        }

        /// <summary>
        /// Release is skipped when the target was caught. If the state ends on the server before
        /// the decision, the ring clones are killed here, since Decide never ran.
        /// </summary>
        public override void OnExit()
        {
            if (!caught)
                Release(0.2f);
            if (NetworkServer.active && !decided)
                foreach (CharacterBody body in ring)
                    if (body && body.master)
                        body.master.TrueKill();
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    // Four kicks from clones around the caught target, then the heel drop
    public class BossRendanKicks : BossState
    {
        /// <summary>
        /// Kick k is due at firstKick + k·rendanKickGap seconds.
        /// </summary>
        const float firstKick = 0.1f;

        /// <summary>
        /// Rise and fall times handed to BossHeelDrop; rise also sets the clone spawn value for
        /// each kick.
        /// </summary>
        const float rise = 0.55f;
        const float fall = 0.45f;

        /// <summary>
        /// Set by BossRendan and carried to peers through OnSerialize.
        /// </summary>
        public Vector3 center;
        int kicked;

        public override void OnEnter()
        {
            base.OnEnter();
            Play("BossSeal", 1f, 0.1f, "ShadowSeal");
            Say(NarutoVoiceLines.Finisher, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            // Kick receives the index before the increment, so indices run 0 upward; the loop
            // catches up if several kicks fall due in one step.
            while (kicked < NarutoBossValues.rendanKicks && fixedAge >= firstKick + kicked * NarutoBossValues.rendanKickGap)
                Kick(kicked++);
            // The heel drop starts one gap after the last kick; with 4 kicks and a 0.2 s gap,
            // kicks land at 0.1, 0.3, 0.5 and 0.7 s and the drop starts at 0.9 s.
            if (isAuthority && kicked >= NarutoBossValues.rendanKicks && fixedAge >= firstKick + NarutoBossValues.rendanKicks * NarutoBossValues.rendanKickGap)
            {
                CharacterBody prey = TargetBody;
                Vector3 feet = base.characterBody.footPosition;
                // The apex is 2 units above the target's feet, or 10 units above the center with
                // no target.
                Vector3 apex = (prey ? prey.footPosition : center + Vector3.up * 8f) + Vector3.up * 2f;
                outer.SetNextState(new BossHeelDrop { target = target, from = feet, apex = apex, landing = Short(feet, center),
                    rise = rise, fall = fall });
            }
        }

        /// <summary>
        /// Without a target no clone appears and nothing is hit. The temporary anchor gives the
        /// visual clone its pose and scale and is destroyed right after the spawn.
        /// </summary>
        void Kick(int index)
        {
            CharacterBody prey = TargetBody;
            if (!prey)
                return;
            // Directions 137.5 degrees apart, so no two kicks in a row come from the same side
            Vector3 outward = Quaternion.AngleAxis(index * 137.5f, Vector3.up) * Vector3.forward;
            // The clone stands 1.4 units beyond the target's radius; for indices 0 to 3 the
            // directions are 0, 137.5, 275 and 52.5 degrees.
            Vector3 spot = prey.footPosition + outward * (1.4f + prey.radius);
            Transform anchor = new GameObject("NarutoBossRendanSpot").transform;
            anchor.SetPositionAndRotation(spot, Quaternion.LookRotation(-outward));
            anchor.localScale = Vector3.one * 1.17f;
            if (ShippudenAssets.clonePuffEffect)
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect,
                    new EffectData { origin = spot + Vector3.up, scale = 0.9f, genericBool = true }, false);
            // Even and odd kicks alternate between two clone clips.
            ScenicClone.Spawn(anchor, index % 2 == 0 ? "Uzumaki4Clone1" : "Uzumaki4Clone2", rise, 2f, 0f);
            UnityEngine.Object.Destroy(anchor.gameObject);
            Util.PlaySound(ShippudenSounds.comboSwing, base.gameObject);
            if (!NetworkServer.active)
                return;
            // Only the target is hit, and it is lifted by rendanKickRise scaled by its mass from
            // BossStrike.Mass.
            BossStrike.Hit(base.characterBody, body => body == prey, NarutoBossValues.rendanKickDamage,
                body => Vector3.up * NarutoBossValues.rendanKickRise * BossStrike.Mass(body),
                DamageTypeCombo.GenericSpecial, 1f, null, ShippudenAssets.hitSparkEffect);
            EffectManager.SimpleSoundEffect(ShippudenAssets.comboHitSoundEvent.index, prey.corePosition, true);
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;

        /// <summary>
        /// center is written so a peer that builds this state from the network knows where the heel
        /// drop lands.
        /// </summary>
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(center);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            center = reader.ReadVector3();
        }
    }

    // Rises above the target, strikes with the heel, then falls to the landing spot with a blast
    public class BossHeelDrop : BossState
    {
        /// <summary>
        /// The path and timing are set by BossRendanKicks and sent in OnSerialize; the rise and
        /// fall times come from its constants.
        /// </summary>
        public Vector3 from;
        public Vector3 apex;
        public Vector3 landing;
        public float rise;
        public float fall;

        bool heeled;
        bool landed;
        float landedAt;

        public override void OnEnter()
        {
            base.OnEnter();
            Face(apex);
            Play("BossJump", rise, 0.05f, "CloneArrive");
            Util.PlaySound("Play_acrid_shift_jump", base.gameObject);
            if (isAuthority && characterMotor)
                characterMotor.Motor.ForceUnground(0.2f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (landed)
            {
                Hold();
                if (isAuthority && fixedAge - landedAt >= NarutoBossValues.rendanRest)
                    outer.SetNextStateToMain();
                return;
            }
            // Rising phase; ease-out means that at half the rise time the boss has covered three
            // quarters of the way to the apex.
            if (fixedAge < rise)
            {
                // Ease out rather than linear
                float r = fixedAge / rise;
                PlaceFeet(Vector3.Lerp(from, apex, 1f - (1f - r) * (1f - r)));
                return;
            }
            // The heel strike happens once at the apex, hitting the target or any body whose core
            // is within 6 units (36 squared) and pushing it down by rendanHeelForce.
            if (!heeled)
            {
                heeled = true;
                Play("DiveKickStart", 0.15f, 0.03f, "BufferEmpty");
                Say(NarutoVoiceLines.DiveKick, false);
                if (NetworkServer.active)
                {
                    CharacterBody prey = TargetBody;
                    Vector3 heel = base.characterBody.corePosition;
                    BossStrike.Hit(base.characterBody,
                        body => body == prey || (body.corePosition - heel).sqrMagnitude < 36f,
                        NarutoBossValues.rendanHeelDamage,
                        body => Vector3.down * NarutoBossValues.rendanHeelForce,
                        DamageTypeCombo.GenericSpecial, 1f, null,
                        ShippudenAssets.hitSparkEffect);
                    EffectManager.SimpleSoundEffect(ShippudenAssets.comboFinisherHitSoundEvent.index, heel, true);
                }
            }
            // Starts the fall clip during a short 0.05 s window after the heel strike.
            if (fixedAge >= rise + 0.15f && fixedAge < rise + 0.2f)
                Play("DiveKickFall", 0.4f, 0.03f, "BufferEmpty");
            // The fall is quadratic, so at half of fall the boss has dropped a quarter of the way
            // to landing.
            float progress = Mathf.Clamp01((fixedAge - rise) / fall);
            PlaceFeet(Vector3.Lerp(apex, landing, progress * progress));
            if (progress >= 1f)
            {
                landed = true;
                landedAt = fixedAge;
                Play("DiveKickLand", 0.5f, 0.03f, "BufferEmpty");
                Util.PlaySound(ShippudenSounds.diveKickLand, base.gameObject);
                if (NetworkServer.active)
                {
                    // The landing blast uses fixed values (damage 2, force 1600, lift 300) and
                    // rendanHeelRadius.
                    BossStrike.Blast(base.characterBody, landing, NarutoBossValues.rendanHeelRadius, 2f, 1600f, 300f,
                        DamageTypeCombo.GenericSpecial, 1f);
                    if (ShippudenAssets.impactEffect)
                        EffectManager.SpawnEffect(ShippudenAssets.impactEffect,
                            new EffectData { origin = landing, scale = 5f }, true);
                    BossStrike.Shake(landing, 2.5f, 0.35f, 50f);
                }
            }
        }

        public override void OnExit()
        {
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(from);
            writer.Write(apex);
            writer.Write(landing);
            writer.Write(rise);
            writer.Write(fall);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            from = reader.ReadVector3();
            apex = reader.ReadVector3();
            landing = reader.ReadVector3();
            rise = reader.ReadSingle();
            fall = reader.ReadSingle();
        }
    }

    // Throws a giant blade through the target and past it
    public class BossFuma : BossState
    {
        /// <summary>
        /// The blade leaves at 45% of the throw, 0.63 s in.
        /// </summary>
        const float duration = 1.4f;
        const float releaseShare = 0.45f;

        bool thrown;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody prey = TargetBody;
            if (prey)
                Face(prey.footPosition);
            Play("BossFumaThrow", duration, 0.08f, "HengeOut");
            Say(NarutoVoiceLines.Fuma, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            if (!thrown && fixedAge >= duration * releaseShare)
            {
                thrown = true;
                Util.PlaySound(ShippudenSounds.fumaThrow, base.gameObject);
                if (NetworkServer.active)
                {
                    CharacterBody prey = TargetBody;
                    // The blade starts 3 units ahead of the core and 1 unit up; with no target it
                    // heads 25 units ahead.
                    Vector3 start = base.characterBody.corePosition + Forward * 3f + Vector3.up * 1f;
                    Vector3 to = prey ? prey.corePosition : start + Forward * 25f;
                    Vector3 lane = BossStrike.Flat(to - start);
                    // Aim past the target so the blade carries on through it
                    Vector3 aim = to + (lane.sqrMagnitude > 0.01f ? lane.normalized : Forward) * 8f;
                    // Keeps the aim no more than 2 units below the start height, even for a target
                    // far below.
                    aim.y = Mathf.Max(to.y, start.y - 2f);
                    // BossStrike.FumaRun.Begin runs the flight from here; its last argument is a
                    // coin flip.
                    BossStrike.FumaRun.Begin(base.characterBody, start, aim, UnityEngine.Random.value < 0.5f);
                }
            }
            // The throw ends on the authority after 1.4 s whether or not a blade was launched.
            if (isAuthority && fixedAge >= duration)
                outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            Release(0.2f);
            base.OnExit();
        }

        /// <summary>
        /// Unlike the other attacks here, this throw can be interrupted at PrioritySkill and above.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }
}
