/*
 * Runs one timed combo step. Naruto steps off to a stand and drops eight clones around the target.
 * The clones strike one pair at a time, and then Naruto leaps, hovers and dives for the closing
 * blast. Events are tied to timings read by name from combo, and FixedUpdate checks them in a
 * fixed order each tick. The clones must be down before the seal, form and charge times for those
 * steps to find them. FixedUpdate owns the timeline and fires damage on the authority only. Update
 * only eases visuals: it grows the spheres and slides charging clones toward the target. The fan
 * list, Naruto's orb and the formed flag are the state the two loops share, and OnExit releases
 * what is still alive.
 */
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using R2API;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Bonds
{
    /// <summary>
    /// Rasen Tarengan: eight shadow clones drop in a fan around the target
    /// and charge in pair by pair, outer ones first, each striking with its
    /// own rasengan. Naruto leaps to an apex above, then dives onto the
    /// target for the final blast.
    /// </summary>
    public class RasenTarenganNaruto : KizunaPart
    {
        /// <summary>
        /// The first Frame argument for the apex, negated, as standSide is in OnEnter.
        /// </summary>
        private const float apexSide = 0.9f;
        private const float landSide = 0.8f;
        /// <summary>
        /// Height factor handed to Arc for the climb from leapFrom to Apex.
        /// </summary>
        private const float leapArc = 2.5f;
        /// <summary>
        /// Upward bonus force of the closing blast in Impact; each clone strike uses 300 instead.
        /// </summary>
        private const float launchForce = 3000f;
        /// <summary>
        /// Naruto's sphere grows to orbSize * 1.4 = 2.8 in Update.
        /// </summary>
        private const float orbSize = 2f;
        /// <summary>
        /// Each clone's sphere grows to 1.6 * 1.4 = 2.24 from the zero scale set in Form. It grows
        /// at 5.6 per second, so it is full after 0.4 s.
        /// </summary>
        private const float cloneOrbSize = 1.6f;

        /// <summary>
        /// Fourteen frames at thirty per second is about 0.467 s. SealFan passes sealClip / 0.4,
        /// about 1.17, to each clone's seal.
        /// </summary>
        private const float sealClip = 14f / 30f;

        private const float cloneLinger = 0.35f;
        /// <summary>
        /// Matched exactly by FindBone at any depth under a clone; a clone with no such bone gets
        /// no sphere.
        /// </summary>
        private const string cloneHand = "2nrt00t0 r hand";

        /// <summary>
        /// Per-clone state. spot is both where the clone was dropped and where its charge starts.
        /// charging and struck each flip once. chargeStart is the fixedAge at which charging began,
        /// and both loops read it.
        /// </summary>
        private class FanClone
        {
            public ScenicClone clone;
            public Vector3 spot;
            public GameObject orb;
            public bool charging;
            public bool struck;
            public float chargeStart;
        }

        /// <summary>
        /// Holds only clones that spawned, in spot order, so it can have fewer than eight. In that
        /// case a list index no longer matches the spot index used in DropFan.
        /// </summary>
        private readonly System.Collections.Generic.List<FanClone> fan = new System.Collections.Generic.List<FanClone>();
        /// <summary>
        /// Naruto's own sphere, parented to the RasenganPoint child and destroyed at Impact or
        /// OnExit.
        /// </summary>
        private GameObject orb;
        /// <summary>
        /// Start of the leap arc: first the stand from OnEnter, then reset in Leap to the body's
        /// actual feet.
        /// </summary>
        private Vector3 leapFrom;
        /// <summary>
        /// Keeps SealFan to one run, since its time check stays true on every later tick.
        /// </summary>
        private bool fanSealed;
        /// <summary>
        /// Set in Form; until then Update leaves the clones' zero-scale spheres alone.
        /// </summary>
        private bool formed;

        private Vector3 Apex { get { return Frame(-apexSide, 0f, combo["apexHeight"]); } }

        public RasenTarenganNaruto()
        {
        }

        /// <summary>
        /// Each override returns early when combo is null, so a missing combo leaves this part
        /// inert. Naruto puffs away from where he is and reappears at the stand, which also seeds
        /// leapFrom.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            Puff(characterBody.corePosition, 1.2f);
            Vector3 stand = Appear(Frame(-combo["standSide"], -combo["standDistance"], 0f));
            Puff(stand + Vector3.up, 1.2f);
            leapFrom = stand;
            PlayCrossfade("FullBody, Override", "CloneSeal", "Roll.playbackRate", 0.5f, 0.05f);
            Util.PlaySound(ShippudenSounds.clonePuff, gameObject);
        }

        /// <summary>
        /// Local-only smoke puff, skipped when the effect asset is missing; transmit: false keeps
        /// EffectManager from sending it over the network.
        /// </summary>
        private static void Puff(Vector3 at, float scale)
        {
            if (ShippudenAssets.clonePuffEffect)
            {
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData
                {
                    origin = at,
                    scale = scale,
                    genericBool = true
                }, transmit: false);
            }
        }

        /// <summary>
        /// The checks run in this order each tick, so when two timings fall in one tick the earlier
        /// line acts first; for example, Form runs before UpdateFan starts a charge. The movement
        /// chain then picks one phase by fixedAge: the arc climb, the hover at Apex, the straight
        /// dive, or Hold. Example: leap 2.0, apex 2.5 and fixedAge 2.25 give a progress of 0.5
        /// along the arc.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;

            if (Passed("clones")) DropFan();
            // The seal fires 0.15 s ahead of the sage time. It sets fanSealed even when the fan is
            // empty, so the clones must already be down by then or they never seal.
            if (!fanSealed && fixedAge >= combo["sage"] - 0.15f) SealFan();
            if (Passed("form")) Form();
            UpdateFan();
            if (Passed("leap")) Leap();
            if (Passed("apex")) PlayCrossfade("FullBody, Override", "RasenganAirStart", "Roll.playbackRate", 0.12f, 0.05f);
            if (Passed("dive")) { PlayCrossfade("FullBody, Override", "RasenganAirFall", 0.05f); Util.PlaySound(ShippudenSounds.rasenganDash, gameObject); }
            if (Passed("impact")) Impact();

            if (fixedAge >= combo["leap"] && fixedAge < combo["apex"])
                Track(Arc(leapFrom, Apex, (fixedAge - combo["leap"]) / (combo["apex"] - combo["leap"]), leapArc), 150f);
            else if (fixedAge >= combo["apex"] && fixedAge < combo["dive"])
                Track(Apex, 150f);
            else if (fixedAge >= combo["dive"] && fixedAge < combo["impact"])
                Track(Vector3.Lerp(Apex, Frame(-landSide, 0f, 0f), (fixedAge - combo["dive"]) / (combo["impact"] - combo["dive"])), 150f);
            else
                Hold();
            Face(forward);
        }

        /// <summary>Drops a clone at each fan spot, facing the target.</summary>
        private void DropFan()
        {
            Transform model = GetModelTransform();
            // Eight spots are asked for, one per index. A failed spawn is skipped, which leaves a
            // gap in the fan rather than a null entry.
            for (int k = 0; k < 8; k++)
            {
                Vector3 spot = KizunaCombos.TarenganCloneSpot(combo, target, forward, k);
                ScenicClone copy = ScenicClone.Spawn(model, "ArriveClone", 0f, 1f, 0f);
                if (copy)
                {
                    // Facing is set only here. Update later changes only a clone's position, so a
                    // charging clone keeps this heading.
                    copy.transform.SetPositionAndRotation(spot, Quaternion.LookRotation(Kizuna.Level(target - spot, forward)));
                    fan.Add(new FanClone { clone = copy, spot = spot });
                }
            }
            Util.PlaySound(ShippudenSounds.clonePuff, gameObject);
        }

        /// <summary>All clones seal as one.</summary>
        private void SealFan()
        {
            fanSealed = true;
            foreach (FanClone each in fan)
                if (each.clone) each.clone.Play("SealClone", sealClip / 0.4f, 0.1f);
        }

        /// <summary>Naruto's rasengan at his hand, and an empty one in each clone's right hand.</summary>
        private void Form()
        {
            // Naruto's sphere starts at 1.4 * 0.3 = 0.42 so Update can grow it. The clones'
            // spheres start at zero and grow only once formed is set here. A clone that is gone or
            // lacks the hand bone goes without a sphere.
            formed = true;
            PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate", 0.4f, 0.08f);
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            Transform at = FindModelChild("RasenganPoint");
            if (at && ShippudenAssets.rasenganOrbPrefab)
            {
                orb = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, at);
                orb.transform.localPosition = Vector3.zero;
                orb.transform.localScale = Vector3.one * 1.4f * 0.3f;
            }

            foreach (FanClone each in fan)
            {
                Transform hand = each.clone ? FindBone(each.clone.transform, cloneHand) : null;
                if (hand && ShippudenAssets.rasenganOrbPrefab)
                {
                    each.orb = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, hand);
                    each.orb.transform.localPosition = Vector3.zero;
                    each.orb.transform.localScale = Vector3.zero;
                }
            }
        }

        /// <summary>The named bone anywhere under the given root.</summary>
        private static Transform FindBone(Transform root, string name)
        {
            // Searches inactive children too (the true argument) and returns the first exact name
            // match in GetComponentsInChildren order, or null.
            foreach (Transform bone in root.GetComponentsInChildren<Transform>(true))
                if (bone.name == name) return bone;
            return null;
        }

        /// <summary>
        /// Starts each clone's charge, outer ones first and pair by pair
        /// inward, and strikes once its charge time has run.
        /// </summary>
        private void UpdateFan()
        {
            // Nothing to do before DropFan, or if every spawn failed.
            if (fan.Count == 0) return;
            float chargeTime = combo["cloneCharge"];
            for (int k = 0; k < fan.Count; k++)
            {
                FanClone each = fan[k];
                // Clones at the two ends share a wave. With eight clones, indices 0 and 7 form
                // wave 0, 1 and 6 wave 1, 2 and 5 wave 2, and 3 and 4 wave 3.
                int wave = Mathf.Min(k, fan.Count - 1 - k);
                // Example: waves 1.0 and waveInterval 0.2 start the innermost pair, wave 3, at 1.6
                // s.
                float chargeAt = combo["waves"] + wave * combo["waveInterval"];
                if (!each.charging && fixedAge >= chargeAt)
                {
                    each.charging = true;
                    each.chargeStart = fixedAge;
                    if (each.clone) each.clone.Play("RasenganDashClone", 1f, 0.05f);
                    // With eight clones each pair has one even and one odd index, so each pair
                    // plays one dash sound.
                    if (k % 2 == 0) Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
                }

                // The strike comes cloneCharge seconds after this clone's own start, and struck
                // keeps it to one strike.
                if (each.charging && !each.struck && fixedAge >= each.chargeStart + chargeTime)
                    Strike(each);
            }
        }

        /// <summary>One clone's strike.</summary>
        private void Strike(FanClone each)
        {
            each.struck = true;
            // The hit point is landSide, 80%, of the way from the spot to the target, the same
            // point Update slides the clone to. A spot 10 m out therefore strikes 2 m from the
            // target.
            Vector3 at = Vector3.Lerp(each.spot, target, landSide);
            if (each.clone)
            {
                each.clone.Play("RasenganHitClone", 1.4f, 0f);
                // The sphere and clone go after short delays so the hit pose shows briefly; the
                // entry stays in fan with struck set.
                Object.Destroy(each.orb, 0.1f);
                Object.Destroy(each.clone.gameObject, 0.4f);
                Puff(at + Vector3.up, 1f);
            }

            // Only the authority deals damage. The effect, sound and shake below are not gated, so
            // each instance that runs this spawns them itself.
            if (isAuthority)
            {
                DamageTypeCombo damage = DamageTypeCombo.GenericSpecial;
                damage.damageType |= DamageType.Stun1s;
                // FinalBlast supplies the base blast. This overrides position, radius, damage,
                // forces and proc for the smaller clone hit, and the stun flag adds a one-second
                // stun.
                BlastAttack blast = FinalBlast(damage);
                blast.position = at + Vector3.up;
                blast.radius = combo["cloneRadius"];
                blast.baseDamage = damageStat * combo["cloneDamage"];
                blast.baseForce = 900f;
                blast.bonusForce = Vector3.up * 300f;
                blast.procCoefficient = 0.7f;
                blast.Fire();
            }

            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData
                {
                    origin = at + Vector3.up,
                    scale = combo["cloneRadius"] * 0.6f
                }, transmit: false);
            if (ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, at, transmit: false);
            // The shake reaches three times the combo radius.
            ShakeEmitter.CreateSimpleShakeEmitter(at, new Wave { amplitude = 1.6f, frequency = 25f, cycleOffset = 0f }, 0.2f, combo.radius * 3f, true);
        }

        /// <summary>
        /// Visual easing each rendered frame. It uses age and Time.deltaTime rather than the fixed
        /// clock.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (combo == null) return;

            //Naruto's sphere grows from its formed size up to full size.
            if (orb)
            {
                float grown = orbSize * 1.4f;
                // This grows at 2.5 times the target size per second, so going from 0.42 to
                // 2.8 takes about 0.34 s.
                orb.transform.localScale = Vector3.one * Mathf.MoveTowards(orb.transform.localScale.x, grown, grown * 2.5f * Time.deltaTime);
            }

            //The clones' spheres grow to strike size, and charging clones
            //close in on the target.
            float cloneFull = cloneOrbSize * 1.4f;
            float chargeTime = combo["cloneCharge"];
            foreach (FanClone each in fan)
            {
                if (formed && each.orb)
                    each.orb.transform.localScale = Vector3.one * Mathf.MoveTowards(each.orb.transform.localScale.x, cloneFull, cloneFull * 2.5f * Time.deltaTime);
                if (each.clone && each.charging && !each.struck)
                {
                    // Progress compares age with a chargeStart taken from fixedAge and is clamped
                    // to 0..1, so the clone halts at the strike point and then stops moving once
                    // struck.
                    float t = Mathf.Clamp01((age - each.chargeStart) / chargeTime);
                    each.clone.transform.position = Vector3.Lerp(each.spot, Vector3.Lerp(each.spot, target, landSide), t);
                }
            }
        }

        private void Leap()
        {
            // Re-reading the feet makes the arc start where the body actually is, so the climb
            // does not begin with a jump from the planned stand.
            leapFrom = characterBody.footPosition;
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.05f);
            PlayAnimation("Body", "BonusJump");
            Puff(characterBody.footPosition, 1f);
        }

        private void Impact()
        {
            // Only knockback is overridden here, so position, radius and damage come from
            // FinalBlast; launchForce throws hit bodies upward.
            PlayCrossfade("FullBody, Override", "RasenganAirLand", "Roll.playbackRate", 0.9f, 0.04f);
            if (orb) Object.Destroy(orb);

            if (isAuthority)
            {
                DamageTypeCombo damage = DamageTypeCombo.GenericSpecial;
                damage.damageType |= DamageType.Stun1s;
                BlastAttack blast = FinalBlast(damage);
                blast.baseForce = 1800f;
                blast.bonusForce = Vector3.up * launchForce;
                blast.Fire();
            }
            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData
                {
                    origin = target + Vector3.up,
                    scale = combo.radius * 0.7f
                }, transmit: false);
            if (ShippudenAssets.impactEffect)
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData
                {
                    origin = target,
                    scale = combo.radius * 0.6f
                }, transmit: false);
        }

        public override void OnExit()
        {
            // Whenever the state ends, any clone still alive vanishes with a puff, and fan is
            // cleared.
            if (orb) Object.Destroy(orb);
            foreach (FanClone each in fan)
                if (each.clone) each.clone.Vanish(puff: true);
            fan.Clear();
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
