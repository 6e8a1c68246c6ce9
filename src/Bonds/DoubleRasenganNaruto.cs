/*
 * Plays one side of a timed two-person Rasengan combo. It puffs at a spot placed by Appear, forms
 * an orb, vanishes, reappears at a side offset, charges to a clash point and fires an
 * upward-launching blast at the target. FixedUpdate gates each stage on a combo time through
 * Passed, in the fixed order form, vanish, appear, clash, burst, while Update rescales the orb
 * from age. The RasenganCast holds the orb across stages: Form creates it, Vanish and AtKunai hide
 * and show it, and Burst and OnExit clear it. Without a combo, only the cast is begun.
 */
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using KizunaMod;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Audio;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Bonds
{
    public class DoubleRasenganNaruto : KizunaPart, IRasenganCast
    {
        /// <summary>
        /// Base orb scale that Update multiplies by a growth factor: 0.42 at first (1.4 × 0.3), 1.4
        /// when fully formed and 2.52 at burst (1.4 × 1.8).
        /// </summary>
        float orbScale => 1.4f;
        RasenganCast cast;
        Vector3 facing;
        /// <summary>
        /// End point of the charge, at the mirrored clashSide offset along Frame's first axis.
        /// </summary>
        Vector3 clashPoint;
        /// <summary>
        /// Computed once in OnEnter and passed to MoveToward on each tick while charging.
        /// </summary>
        float chargeSpeed;
        bool charging;
        /// <summary>
        /// Age when Clash ran; -1 means no clash yet, so Update stays on the first growth curve.
        /// </summary>
        float grownAt = -1f;

        const float launchForce = 3500f;
        /// <summary>
        /// Fraction of combo.radius used as the dome's scale, for example 5.5 for a radius of 10.
        /// </summary>
        const float domeShare = 0.55f;

        public override void OnEnter()
        {
            base.OnEnter();
            cast = RasenganCast.Get(gameObject);
            cast.Begin(1f);
            facing = forward;
            // With no combo there are no stage times, so no placement, puffs or charge speed are
            // set up; Update and FixedUpdate return early on the same check.
            if (combo == null) return;
            clashPoint = Frame(-combo["clashSide"], 0f, 0f);
            // The speed covers the gap between the kunaiSide and clashSide offsets within the
            // appear-to-clash window; kunaiSide 6, clashSide 1, appear 1.5 and clash 2 give 5 /
            // 0.5 = 10. The 0.1 floor keeps the divisor positive when clash is at or before
            // appear.
            chargeSpeed = (combo["kunaiSide"] - combo["clashSide"]) / Mathf.Max(0.1f, combo["clash"] - combo["appear"]);
            // Puffs once at the caster's own core, then one unit above the spot Appear returns for
            // the narutoSide and standDistance offset.
            Puff(characterBody.corePosition);
            Vector3 at = Appear(Frame(combo["narutoSide"], -combo["standDistance"], 0f));
            Puff(at + Vector3.up);
        }

        void Puff(Vector3 at)
        {
            if (ShippudenAssets.clonePuffEffect)
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData { origin = at, scale = 1.2f, genericBool = true }, false);
        }

        static void Flash(Vector3 at, float scale)
        {
            // the shared flash effect, if its assets are installed
            GameObject flash = Kizuna.Shared("Minato.Flash");
            // The clone-puff fallback uses a fixed scale of 1.2 and ignores the scale passed in.
            if (flash) EffectManager.SpawnEffect(flash, new EffectData { origin = at, scale = scale }, false);
            else if (ShippudenAssets.clonePuffEffect)
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData { origin = at, scale = 1.2f, genericBool = true }, false);
        }

        public override void Update()
        {
            base.Update();
            if (!cast || !cast.orb || combo == null) return;
            // The first curve runs from 0.3 at combo["form"] to 1 over 0.6 s of age; 0.3 s in,
            // growth is 0.65 and the orb scale is 0.91.
            float growth = Mathf.Lerp(0.3f, 1f, Mathf.Clamp01((age - combo["form"]) / 0.6f));
            // Once Clash has recorded grownAt, growth instead runs from 1 to 1.8 across the
            // clash-to-burst span, replacing the first curve.
            if (grownAt >= 0f) growth = Mathf.Lerp(1f, 1.8f, Mathf.Clamp01((age - grownAt) / (combo["burst"] - combo["clash"])));
            cast.orb.transform.localScale = Vector3.one * orbScale * growth;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            // Stages are tested in timeline order, so any that pass in the same tick run form,
            // vanish, appear, clash, burst in sequence.
            if (Passed("form")) Form();
            if (Passed("vanish")) Vanish();
            if (Passed("appear")) AtKunai();
            if (Passed("clash")) Clash();
            if (Passed("burst")) Burst();
            // Moves toward clashPoint only after AtKunai and before the clash time, and holds
            // otherwise; facing is reapplied after either.
            if (charging && fixedAge < combo["clash"]) MoveToward(clashPoint, chargeSpeed);
            else Hold();
            Face(facing);
        }

        void Form()
        {
            // The form animation is stretched over the form-to-vanish span through the
            // Roll.playbackRate parameter.
            PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate",
                combo["vanish"] - combo["form"], 0.05f);
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            Transform point = FindModelChild("RasenganPoint");
            // If the model has no RasenganPoint or the prefab is missing, cast.orb stays unset and
            // Update does no scaling.
            if (point && ShippudenAssets.rasenganOrbPrefab)
            {
                cast.orb = Instantiate(ShippudenAssets.rasenganOrbPrefab, point);
                cast.orb.transform.localPosition = UnityEngine.Vector3.zero;
                cast.orb.transform.localRotation = UnityEngine.Quaternion.identity;
                // Starts at 0.3 of orbScale, the bottom of Update's first growth curve.
                cast.orb.transform.localScale = UnityEngine.Vector3.one * orbScale * 0.3f;
            }
        }

        void Vanish()
        {
            Flash(characterBody.corePosition, 1.8f);
            // Hides the model and only deactivates the orb, so AtKunai can show the same orb
            // again.
            SetHidden(true);
            if (cast && cast.orb) cast.orb.SetActive(false);
        }

        void AtKunai()
        {
            // Reappears 0.3 beyond the mirrored kunaiSide offset, turns right, and shows the model
            // and orb again before the dash.
            Vector3 at = Appear(Frame(-combo["kunaiSide"] - 0.3f, 0f, 0f));
            facing = right;
            Face(facing);
            SetHidden(false);
            if (cast && cast.orb) cast.orb.SetActive(true);
            Flash(at + UnityEngine.Vector3.up, 1.6f);
            PlayCrossfade("FullBody, Override", "RasenganDash", 0.05f);
            Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
            // Turns on the charge that FixedUpdate runs until the clash time.
            charging = true;
        }

        void Clash()
        {
            charging = false;
            // Recording age here switches Update to the 1-to-1.8 growth curve.
            grownAt = age;
            // The hit animation and the shake both use the clash-to-burst span, with the
            // animation's span scaled by 1.3.
            PlayCrossfade("FullBody, Override", "RasenganHit", "Roll.playbackRate",
                (combo["burst"] - combo["clash"]) * 1.3f, 0.03f);
            if (NarutoKizuna.domeEffect)
                    EffectManager.SpawnEffect(NarutoKizuna.domeEffect, new EffectData { origin = target + Vector3.up * 1.2f, scale = combo.radius * domeShare }, false);

            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            // The shake reaches three times combo.radius, or 30 for a radius of 10.
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 1.2f, frequency = 20f, cycleOffset = 0f },
                combo["burst"] - combo["clash"], combo.radius * 3f, true);
        }

        void Burst()
        {
            if (cast) cast.Clear();
            PlayCrossfade("FullBody, Override", "RasenganMiss", "Roll.playbackRate", 0.8f, 0.06f);
            // Only the authority fires the blast, so damage is dealt once, while every instance
            // still spawns the effects below.
            if (isAuthority)
            {
                DamageTypeCombo type = DamageTypeCombo.GenericSpecial;
                // Adds Stun1s to the generic special damage type.
                type.damageType |= DamageType.Stun1s;

                BlastAttack blast = FinalBlast(type);
                blast.baseForce = 1800f;
                // On top of the 1800 base force, each hit gets a straight-up push of 3500.
                blast.bonusForce = Vector3.up * launchForce;
                blast.Fire();
            }
            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect,
                    new EffectData { origin = target + Vector3.up, scale = combo.radius * 0.8f }, false);
            if (ShippudenAssets.impactEffect)
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect,
                    new EffectData { origin = target, scale = combo.radius * 0.7f }, false);
            if (ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, target, false);
        }

        public override void OnExit()
        {
            // Clearing here removes the orb when the state ends before Burst.
            if (cast) cast.Clear();
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
