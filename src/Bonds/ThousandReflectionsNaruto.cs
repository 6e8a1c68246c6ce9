/*
 * Naruto's share of a timed move driven by named marks in `combo`. Seal places six scenic clones
 * behind mirror positions around the target, and Form gives each clone and Naruto a Rasengan that
 * Update grows. Each strike slot maps through ReflectionMirror to a row entry. FixedUpdate starts
 * that clone's leap at its ReflectionLeap time and strikes once `cloneFlight` has passed, while
 * Update glides the clone along an arc in between. Naruto then vanishes, reappears at `dropFrom`
 * and falls onto the target for the finishing blast.
 */
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Modules;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Bonds
{
    /// <summary>Naruto's part of the Thousand Reflections bond: six clones take
    /// their places behind the mirrors, gather Rasengans and strike the target
    /// one after another; then Naruto vanishes, reappears above the target and
    /// drops onto it with his own Rasengan.</summary>
    public class ThousandReflectionsNaruto : KizunaPart
    {
        /// <summary>
        /// Number of mirrors, clones and strike slots.
        /// </summary>
        const int clones = 6;
        /// <summary>
        /// One mirror's clone, its Rasengan and its path, shared between FixedUpdate's timing and
        /// Update's motion.
        /// </summary>
        class MirrorClone
        {
            /// <summary>
            /// Nulled after the strike so Update and OnExit skip it.
            /// </summary>
            public ScenicClone clone;
            public GameObject orb;
            /// <summary>
            /// Ground point behind the mirror where the clone starts.
            /// </summary>
            public Vector3 from;
            /// <summary>
            /// Ground point `strikeShort` from the target on this mirror's side, where the glide
            /// ends.
            /// </summary>
            public Vector3 to;
            /// <summary>
            /// Latches so the leap and the strike each happen once.
            /// </summary>
            public bool leapt;
            public bool struck;
        }
        /// <summary>
        /// Indexed by mirror; an entry stays null when its clone failed to spawn, and FixedUpdate
        /// and Update skip it.
        /// </summary>
        readonly MirrorClone[] row = new MirrorClone[clones];
        const float sealClip = 0.46666667f;
        const float orbSize = 2.2f;
        const float cloneOrbSize = 1.3f;
        /// <summary>
        /// How far past the mirror, away from the target, each clone stands.
        /// </summary>
        const float behindGlass = 0.45f;
        const float strikeShort = 1.3f;
        /// <summary>
        /// Peak height of the glide, reached halfway.
        /// </summary>
        const float leapArc = 1.2f;
        /// <summary>
        /// How far below ReflectionOverhead the drop starts.
        /// </summary>
        const float underGlass = 2.4f;
        /// <summary>
        /// Upward bonus force of the finishing blast.
        /// </summary>
        const float launchForce = 3200f;
        const string cloneHand = "2nrt00t0 r hand";   // the copies carry the prefab's bone path
        GameObject orb;
        /// <summary>
        /// Orbs do not grow in Update until Form sets this.
        /// </summary>
        bool formed;
        bool dropping;
        Vector3 dropFrom;

        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            Puff(characterBody.corePosition, 1.2f);
            Puff(Appear(Frame(combo["narutoSide"], -combo["standDistance"])) + Vector3.up, 1.2f);
            // Fixed from the target at entry.
            dropFrom = KizunaCombos.ReflectionOverhead(combo, target) - Vector3.up * underGlass;
        }
        static void Puff(Vector3 at, float scale)
        {
            if (ShippudenAssets.clonePuffEffect)
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData { origin = at, scale = scale, genericBool = true }, false);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (combo == null) return;
            // The seal — the clones take their places at the mirrors.
            if (Passed("seal")) Seal();
            // The formation — every Rasengan starts to gather.
            if (Passed("form")) Form();
            // Each clone leaps from its mirror and strikes in turn.
            for (int slot = 0; slot < clones; slot++)
            {
                // Strike order differs from mirror order; ReflectionMirror picks which mirror's
                // clone goes in this slot.
                MirrorClone each = row[KizunaCombos.ReflectionMirror(slot)];
                float launch = KizunaCombos.ReflectionLeap(combo, slot);
                if (each != null && !each.leapt && fixedAge >= launch)
                    Leap(each);
                // Strikes when the glide time is up; CloneStrike snaps the clone to its stop in
                // case Update's frame timing left it short.
                if (each != null && !each.struck && fixedAge >= launch + combo["cloneFlight"])
                    CloneStrike(each);
            }
            // The vanish and the drop onto the target.
            if (Passed("vanish")) Vanish();
            if (Passed("dive")) Drop();
            if (Passed("impact")) Impact();
            if (dropping && fixedAge < combo["impact"])
            {
                // Progress from the dive to impact marks; the 0.05 floor avoids dividing by zero
                // when the two marks coincide.
                float t01 = (fixedAge - combo["dive"]) / Mathf.Max(0.05f, combo["impact"] - combo["dive"]);
                // Squared progress eases in like a fall: halfway through the time it has covered
                // only a quarter of the distance.
                Track(Vector3.Lerp(dropFrom, target, t01 * t01), 150f);
            }
            else Hold();
            // Faces `forward` throughout, including the drop.
            Face(forward);
        }
        void Seal()
        {
            PlayCrossfade("FullBody, Override", "CloneSeal", "Roll.playbackRate", 0.4f, 0.05f);
            Util.PlaySound(ShippudenSounds.clonePuff, gameObject);
            Transform model = GetModelTransform();
            for (int slot = 0; slot < clones; slot++)
            {
                Vector3 stop = KizunaCombos.HakuMirror(combo, target, forward, slot);
                // Level direction from the target out to this mirror.
                Vector3 level = Kizuna.Level(stop - target, forward);
                Vector3 at = Kizuna.Ground(stop + level * behindGlass, 3f, 6f);
                ScenicClone each = ScenicClone.Spawn(model, "SealClone", 0f, sealClip / 0.4f);
                if (each)
                {
                    // Turns the clone to face back toward the target.
                    each.transform.SetPositionAndRotation(at, Quaternion.LookRotation(-level));
            // Stored only when the spawn succeeded.
            row[slot] = new MirrorClone { clone = each, from = at, to = Kizuna.Ground(target + level * strikeShort, 3f, 6f) };
                }
            }
        }
        void Form()
        {
            formed = true;
            PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate", 0.6f, 0.08f);
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            Transform point = FindModelChild("RasenganPoint");
            if (point && ShippudenAssets.rasenganOrbPrefab)
            {
                orb = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, point);
                orb.transform.localPosition = Vector3.zero;
                // Starts at 0.42; Update grows it to full.
                orb.transform.localScale = Vector3.one * 1.4f * 0.3f;
            }
            foreach (MirrorClone each in row)
            {
                if (each == null || !each.clone) continue;
                each.clone.Play("RasenganFormClone", 1f);
                // Searched by name because the copies carry the prefab's bone path.
                Transform hand = FindBone(each.clone.transform, cloneHand);
                if (hand && ShippudenAssets.rasenganOrbPrefab)
                {
                    each.orb = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, hand);
                    each.orb.transform.localPosition = Vector3.zero;
                    // Starts invisible and grows in Update.
                    each.orb.transform.localScale = Vector3.zero;
                }
            }
        }
        static Transform FindBone(Transform root, string name)
        {
            // Includes inactive children and the root itself; returns the first name match, or
            // null.
            foreach (Transform each in root.GetComponentsInChildren<Transform>(true))
                if (each.name == name) return each;
            return null;
        }
        void Leap(MirrorClone each)
        {
            each.leapt = true;
            // From here Update moves the clone.
            if (each.clone) each.clone.Play("RasenganDashClone", 1.3f);
            Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
        }
        void CloneStrike(MirrorClone each)
        {
            each.struck = true;
            // Halfway between the stop and the target, one unit up.
            Vector3 at = Vector3.Lerp(each.to, target, 0.5f) + Vector3.up;
            if (each.clone)
            {
                    each.clone.transform.position = each.to;
                each.clone.Play("RasenganHitClone", 1.5f, 0f);
                // Orb and clone go away on short delays so the hit animation shows.
                if (each.orb) Object.Destroy(each.orb, 0.1f);
                Object.Destroy(each.clone.gameObject, 0.3f);       // spent
                each.clone = null;
                Puff(each.to + Vector3.up, 1f);
            }
            if (isAuthority)
            {
                // Every clone blast stuns; radius and damage scale come from combo.
                DamageTypeCombo type = DamageTypeCombo.GenericSpecial;   // stuns as its parent
                type.damageType |= DamageType.Stun1s;
                BlastAttack blast = FinalBlast(type);
                blast.position = at;
                blast.radius = combo["cloneRadius"];
                blast.baseDamage = damageStat * combo["cloneDamage"];
                blast.baseForce = 360f;
                blast.procCoefficient = 0.7f;
                blast.Fire();
            }
            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData { origin = at, scale = combo["cloneRadius"] * 0.5f }, false);
            if (ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, at, false);
            ShakeEmitter.CreateSimpleShakeEmitter(at, new Wave { amplitude = 1.5f, frequency = 25f }, 0.18f, combo.radius * 3f, true);
        }
        void Vanish()
        {
            Puff(characterBody.corePosition, 1.3f);
            Util.PlaySound(ShippudenSounds.clonePuff, gameObject);
            SetHidden(true);
            // Hides the orb with the body; Drop shows both again.
            if (orb) orb.SetActive(false);
        }
        void Drop()
        {
            dropping = true;
            if (isAuthority)
            {
                TeleportHelper.TeleportBody(characterBody, dropFrom);
                if (characterMotor)
                {
                    characterMotor.velocity = Vector3.zero;
                    // Unground briefly so the motor does not hold the body to the ground at the
                    // start of the drop.
                    characterMotor.Motor.ForceUnground(0.1f);
                }
            }
            SetHidden(false);
            if (orb) orb.SetActive(true);
            PlayCrossfade("FullBody, Override", "RasenganAirFall", 0.03f);
            Util.PlaySound(ShippudenSounds.rasenganDash, gameObject);
            StormVoice.Say(gameObject, NarutoVoiceLines.Rasengan, 1f, true);
        }
        void Impact()
        {
            // Ends the tracked fall; FixedUpdate holds from now on.
            dropping = false;
            PlayCrossfade("FullBody, Override", "RasenganAirLand", "Roll.playbackRate", 0.9f, 0.04f);
            if (orb) Object.Destroy(orb);
            if (isAuthority)
            {
                DamageTypeCombo type = DamageTypeCombo.GenericSpecial;
                type.damageType |= DamageType.Stun1s;  // the finish stuns
                BlastAttack blast = FinalBlast(type);
                blast.baseForce = 1800f;
                // Upward bonus of 3200 on top of 1800 base force; position and radius are left as
                // FinalBlast sets them.
                blast.bonusForce = Vector3.up * launchForce;
                blast.Fire();
            }
            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData { origin = target + Vector3.up, scale = combo.radius * 0.7f }, false);
            if (ShippudenAssets.impactEffect)
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData { origin = target, scale = combo.radius * 0.6f }, false);
            if (ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, target, false);
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 5f, frequency = 25f }, 0.6f, combo.radius * 4f, true);
        }
        public override void Update()
        {
            base.Update();
            // Mirrors FixedUpdate's guard, since the slots need combo timings.
            if (combo == null) return;
            for (int slot = 0; slot < clones; slot++)
            {
                MirrorClone each = row[KizunaCombos.ReflectionMirror(slot)];
                if (each == null || !each.clone || !each.leapt) continue;
                // A straight glide from the mirror to the stop, lifted by a
                // parabolic arc.
                float progress = Mathf.Clamp01((age - KizunaCombos.ReflectionLeap(combo, slot)) / Mathf.Max(0.05f, combo["cloneFlight"]));
                // Arc height 4·1.2·p·(1−p): 0.9 at p = 0.25, 1.2 at p = 0.5, back to 0 at the
                // stop.
                each.clone.transform.position = Vector3.Lerp(each.from, each.to, progress) + Vector3.up * (4f * leapArc * progress * (1f - progress));
            }
            if (!formed) return;
            if (orb)
            {
                float full = orbSize * 1.4f;
                // Grows at 0.9 of full per second, so it reaches 3.08 from 0.42 in about a
                // second.
                orb.transform.localScale = Vector3.one * Mathf.MoveTowards(orb.transform.localScale.x, full, full * 0.9f * Time.deltaTime);
            }
            // 1.3 × 1.4; growing at 2.5 times this per second, a clone orb reaches it from zero in
            // 0.4 s.
            float cloneTarget = 1.82f;
            foreach (MirrorClone each in row)
                if (each != null && each.orb)
                    each.orb.transform.localScale = Vector3.one * Mathf.MoveTowards(each.orb.transform.localScale.x, cloneTarget, cloneTarget * 2.5f * Time.deltaTime);
        }
        public override void OnExit()
        {
            if (orb) Object.Destroy(orb);
            // Clones that never struck are handed to ScenicClone.Vanish so none outlive the state.
            foreach (MirrorClone each in row)
                if (each != null && each.clone) each.clone.Vanish(true);
            // Blends the full-body override layer back to empty.
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
