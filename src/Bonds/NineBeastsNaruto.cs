/*
 * Runs a timed combo part in which the player reappears at a framed stand point and sets out a
 * ring of up to eight scenic clones, then seals them. The player then leaps on an arc to a point
 * above the target, and each clone and finally the player dive onto their own landing spots, with
 * every landing firing a stunning blast. FixedUpdate triggers the timed events from combo keys and
 * KizunaCombos dive start times and steers the player. Update moves the clones every frame on the
 * same schedule using age. The ring list is shared by both, filled once, and emptied on exit.
 */
using System.Collections.Generic;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using KizunaMod;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Bonds
{
    public class NineBeastsNaruto : KizunaPart
    {
        /// <summary>
        /// Besides sizing the ring, this count is the player's own slot index, so the player uses
        /// slot 8 for its hang point and dive start.
        /// </summary>
        private const int clones = 8;
        private const float sealClip = 14f / 30f;
        private const float leapArc = 2.5f;              // How high it throws him over them.
        private const float hang = 1.3f;                  // How far over them the dive starts.
        private const float cloneLinger = 0.3f;
        /// <summary>
        /// The final impact uses the full value as upward bonus force, while each clone landing
        /// uses a tenth of it (300).
        /// </summary>
        private const float launchForce = 3000f;

        private readonly List<RingClone> ring = new List<RingClone>();

        private class RingClone
        {
            public ScenicClone clone;
            public Vector3 spot;
            /// <summary>
            /// Set once by Land; after that, Update stops moving the clone and FixedUpdate never
            /// fires its blast again.
            /// </summary>
            public bool landed;
        }

        /// <summary>
        /// Starts as the appearance point, then Leap replaces it with the foot position so the arc
        /// begins where the player actually stands.
        /// </summary>
        private Vector3 leapFrom;
        private bool ringSealed;
        private bool leapt;
        private bool diving;

        /// <summary>
        /// Hang points sit the hang distance below the shuriken spots; for example, a spot at
        /// height 10 gives 8.7.
        /// </summary>
        private Vector3 Hang(int i) { return KizunaCombos.NineShurikenSpot(combo, target, forward, i) - Vector3.up * hang; }

        private Vector3 Landing(int i) { return KizunaCombos.NineStrikeSpot(combo, target, forward, i); }

        public override void OnEnter()
        {
            base.OnEnter();
            // With no combo nothing is set up, and FixedUpdate and Update both return early.
            if (combo != null)
            {
                Puff(characterBody.corePosition, 1.2f);
                Vector3 from = Appear(Frame(combo["standSide"], -combo["standDistance"], 0f));
                Puff(from + Vector3.up, 1.2f);
                leapFrom = from;
                PlayCrossfade("FullBody, Override", "CloneSeal", "Roll.playbackRate", 0.5f, 0.05f);
                Util.PlaySound(ShippudenSounds.clonePuff, gameObject);
            }
        }

        private static void Puff(Vector3 at, float scale)
        {
            if (ShippudenAssets.clonePuffEffect)
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData
                {
                    origin = at,
                    scale = scale,
                    genericBool = true
                }, false);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;

            if (Passed("clones")) DropRing();
            // Sealing starts 0.1 seconds before the nine mark and happens only once, guarded by
            // ringSealed. The seal clip's speed is about 0.467 / 0.4 ≈ 1.17.
            if (!ringSealed && fixedAge >= combo["nine"] - 0.1f)
            {
                ringSealed = true;
                foreach (RingClone ground in ring)
                    if (ground.clone) ground.clone.Play("SealClone", sealClip / 0.4f, 0.1f);
            }
            if (Passed("leap")) Leap();
            for (int i = 0; i < ring.Count; i++)
            {
                // Each clone lands at its own dive start plus the shared dive length; for example,
                // a start of 2.0 and a dive of 0.4 lands it at 2.4.
                float landingAt = KizunaCombos.NineDiveStart(combo, i) + combo["dive"];
                if (!ring[i].landed && fixedAge >= landingAt) Land(ring[i], i);
            }
            float fallStart = KizunaCombos.NineDiveStart(combo, clones);
            if (!diving && fixedAge >= fallStart)
            {
                diving = true;
                PlayCrossfade("FullBody, Override", "RasenganAirFall", 0.05f);
                Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
            }
            if (Passed("impact")) Impact();

            // The player's path has three phases: an arc from leapFrom to the hang point between
            // leap and grab, a hold there until the fall starts, then a straight lerp to the
            // target up to impact. For example, with a fall start of 3.0 and an impact at 3.5, the
            // player is halfway there at 3.25. Outside these windows Hold is called.
            if (fixedAge >= combo["leap"] && fixedAge < combo["grab"])
                Track(Arc(leapFrom, Hang(clones), (fixedAge - combo["leap"]) / (combo["grab"] - combo["leap"]), leapArc), 150f);
            else if (fixedAge >= combo["grab"] && fixedAge < fallStart)
                Track(Hang(clones), 150f);
            else if (fixedAge >= fallStart && fixedAge < combo["impact"])
                Track(Vector3.Lerp(Hang(clones), target, (fixedAge - fallStart) / Mathf.Max(0.05f, combo["impact"] - fallStart)), 150f);
            else Hold();
            Face(forward);
        }

        private void DropRing()
        {
            Transform playerModel = GetModelTransform();
            for (int i = 0; i < clones; i++)
            {
                Vector3 spot = KizunaCombos.NineCloneSpot(combo, target, forward, i);
                ScenicClone each = ScenicClone.Spawn(playerModel, "ArriveClone", 0f, 1f, 0f);
                if (!each) continue;
                each.transform.SetPositionAndRotation(spot, Quaternion.LookRotation(Kizuna.Level(target - spot, forward)));
                ring.Add(new RingClone { clone = each, spot = spot });
            }
            Util.PlaySound(ShippudenSounds.clonePuff, gameObject);
        }

        private void Leap()
        {
            leapt = true;
            leapFrom = characterBody.footPosition;
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.05f);
            PlayAnimation("Body", "BonusJump");
            Puff(characterBody.footPosition, 1f);
            foreach (RingClone each in ring)
                if (each.clone) each.clone.Play("RasenganDashClone", 1f, 0.05f);
            Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
        }

        // Every frame, the clones follow their arc up and then dive.
        public override void Update()
        {
            base.Update();
            // Clones stay on their ground spots until Leap sets leapt.
            if (combo == null || !leapt) return;
            // rise goes from 0 to 1 over the leap-to-grab window, which is floored at 0.05 seconds
            // to avoid dividing by zero.
            float rise = Mathf.Clamp01((age - combo["leap"]) / Mathf.Max(0.05f, combo["grab"] - combo["leap"]));
            for (int i = 0; i < ring.Count; i++)
            {
                RingClone each = ring[i];
                if (!each.clone || each.landed) continue;
                // fall is squared below so the dive speeds up; for example, at fall 0.5 the clone
                // has covered a quarter of the way from hang to landing.
                float fall = Mathf.Clamp01((age - KizunaCombos.NineDiveStart(combo, i)) / Mathf.Max(0.05f, combo["dive"]));
                Vector3 from = Hang(i);
                Vector3 now = fall > 0f
                    ? Vector3.Lerp(from, Landing(i), fall * fall)
                    : Arc(each.spot, from, rise, leapArc);
                // While rising, each clone looks 0.05 further along its arc. Once it is falling or
                // the arc is done, it looks from hang toward landing. A near-zero direction leaves
                // the rotation unchanged, so LookRotation never gets a zero vector.
                Vector3 ahead = fall > 0f || rise >= 1f
                    ? Landing(i) - from
                    : Arc(each.spot, from, Mathf.Min(1f, rise + 0.05f), leapArc) - now;
                each.clone.transform.position = now;
                if (ahead.sqrMagnitude > 1e-4f)
                    each.clone.transform.rotation = Quaternion.LookRotation(ahead.normalized, Vector3.up);
            }
        }

        private void Land(RingClone each, int i)
        {
            each.landed = true;
            Vector3 landing = Landing(i);
            if (each.clone)
            {
                each.clone.transform.SetPositionAndRotation(landing, Quaternion.LookRotation(Kizuna.Level(target - landing, forward)));
                each.clone.Play("RasenganHitClone", 1.4f, 0f);
                Destroy(each.clone.gameObject, cloneLinger);
                Puff(landing + Vector3.up, 1f);
            }
            // Visuals run on every instance, but only the authority fires damage.
            if (!isAuthority) return;

            DamageTypeCombo type = DamageTypeCombo.GenericSpecial;
            type.damageType |= DamageType.Stun1s;
            BlastAttack blast = FinalBlast(type);
            blast.position = landing + Vector3.up;
            blast.radius = combo["strikeRadius"];
            // Damage scales with the body's damage stat; for example, a stat of 12 and a
            // cloneDamage of 2 give 24 per clone.
            blast.baseDamage = damageStat * combo["cloneDamage"];
            blast.baseForce = 900f;
            blast.bonusForce = Vector3.up * launchForce * 0.1f;
            blast.procCoefficient = 0.7f;
            blast.Fire();
        }

        private void Impact()
        {
            PlayCrossfade("FullBody, Override", "RasenganAirLand", "Roll.playbackRate", 0.9f, 0.04f);
            if (isAuthority)
            {
                DamageTypeCombo type = DamageTypeCombo.GenericSpecial;
                type.damageType |= DamageType.Stun1s;
                BlastAttack blast = FinalBlast(type);
                blast.baseForce = 1800f;
                blast.bonusForce = Vector3.up * launchForce;
                blast.Fire();
            }
            if (ShippudenAssets.impactEffect)
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData { origin = target, scale = combo.radius * 0.6f }, false);
            if (ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, target, false);
        }

        public override void OnExit()
        {
            // Clones that are still alive, for example when the state ends early, are vanished
            // before the list is cleared.
            foreach (RingClone each in ring)
                if (each.clone) each.clone.Vanish(true);
            ring.Clear();
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
