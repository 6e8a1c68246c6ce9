/*
 * Naruto's half of a timed two-character move, stepped through named time marks in `combo`.
 * FixedUpdate acts as each mark is passed. The henge hides his model and spawns a fuma at the
 * partner's hand. The release teleports his body there and arms an overlap attack, and the body
 * then follows `FlightPoint` while `Cut` fires. At the drill mark he reappears above the target
 * and descends, landing drill ticks before the burst. Update keeps the fuma visual on the body,
 * and the `flying`/`out_` flags and the `hidden` list tie the phases and OnExit cleanup together.
 */
using System.Collections.Generic;
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;
using RoR2.Audio;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Bonds
{
    /// <summary>Naruto's part of the bond: he turns into a Fūma Shuriken, flies a
    /// closing loop around the target and cuts what it passes, then comes out
    /// above the target and drives a Rasengan down onto it.</summary>
    public class TeamSevenFumaNaruto : KizunaPart
    {
        /// <summary>
        /// Child names looked up in the model's ChildLocator and switched off during the henge.
        /// </summary>
        static readonly string[] hiddenRenderers = ShippudenSkins.all;
        /// <summary>
        /// Only the children Henge actually turned off, so Show re-enables those and leaves alone
        /// any the skin had off already.
        /// </summary>
        readonly List<GameObject> hidden = new List<GameObject>();
        /// <summary>
        /// Reused buffer for OverlapAttack.Fire; cleared before every cut.
        /// </summary>
        readonly List<HurtBox> hits = new List<HurtBox>();
        /// <summary>
        /// Share of the release-to-drill time spent on the straight approach; the other 85% is the
        /// spiral.
        /// </summary>
        const float approachShare = 0.15f;
        const float spiralIn = 0.5f;
        /// <summary>
        /// Number of drill hits spread between the impact and burst marks.
        /// </summary>
        const int drillTicks = 4;
        const float orbSize = 2f;
        const string flightLoop = "Play_huntress_m2_flight_loop";
        const string flightLoopStop = "Stop_huntress_m2_flight_loop";
        GameObject fuma;
        Transform spin;
        /// <summary>
        /// Foot position at the release, where the approach leg starts.
        /// </summary>
        Vector3 releaseFeet;
        /// <summary>
        /// Core minus feet, measured in OnEnter; turns the core-height points of the flight into
        /// the foot positions that Track and teleports take.
        /// </summary>
        Vector3 coreOffset;
        /// <summary>
        /// Fuma position on the previous frame, used by Update to find its travel direction.
        /// </summary>
        Vector3 lastCore;
        OverlapAttack attack;
        /// <summary>
        /// Distinct bodies cut so far; cutting stops once this reaches `maxHits`.
        /// </summary>
        int hitCount;
        GameObject orb;
        bool flying;
        /// <summary>
        /// Set when Naruto comes out above the target; gates the descent and the drill ticks.
        /// </summary>
        bool out_;
        int drillsDone;
        public override void OnEnter()
        {
            base.OnEnter();
            if (combo == null) return;
            Puff(characterBody.corePosition, 1.2f);
            // Puffs at the old spot and at the stand position Appear returns, one unit up.
            Puff(Appear(Frame(combo["narutoSide"], -combo["standDistance"])) + Vector3.up, 1.2f);
            PlayCrossfade("FullBody, Override", "CloneSeal", "Roll.playbackRate", 0.3f, 0.05f);
            Util.PlaySound(ShippudenSounds.clonePuff, gameObject);
            // Measured after Appear so later phases convert heights with this body's proportions.
            coreOffset = characterBody.corePosition - characterBody.footPosition;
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
            // The henge — Naruto becomes the fuma.
            if (Passed("henge")) Henge();
            // The release — the fuma leaves the partner's hand.
            if (Passed("release")) Release();
            if (Passed("drill")) ComeOut();
            if (Passed("impact"))
                PlayCrossfade("FullBody, Override", "RasenganAirLand", "Roll.playbackRate", 0.9f, 0.04f);
            // Four hits spread across the window between the impact and the burst.
            float drillSpan = combo["burst"] - combo["impact"];
            while (out_ && drillsDone < drillTicks && fixedAge >= combo["impact"] + drillsDone * drillSpan / drillTicks)
                Drill(drillsDone++);
            if (Passed("burst")) Burst();
            // In flight: the body follows the loop and the fuma cuts.
            if (flying && fixedAge < combo["drill"])
            {
                // Example with release 1.0 and drill 3.0: at 1.2 s is 0.1, still the approach, two
                // thirds of the way to the loop start.
                Track(FlightPoint(fixedAge) - coreOffset, 150f);
                // Fires every fixed step of the flight; OverlapAttack itself decides which
                // overlaps are new hits.
                Cut();
            }
            // Out of it: the descent onto the target, then a still hold.
            else if (out_ && fixedAge < combo["impact"])
                Track(Vector3.Lerp(target + Vector3.up * combo["drillHeight"], target,
                    (fixedAge - combo["drill"]) / (combo["impact"] - combo["drill"])), 150f);
            else Hold();
            // Faces the bond's direction except while flying.
            if (!flying || out_) Face(forward);
        }
        /// The flight path: a straight approach to the loop's start, then a
        /// spiral around the target that closes to half its radius.
        Vector3 FlightPoint(float time)
        {
            // Flight progress from 0 at the release to 1 at the drill mark, clamped outside that
            // window.
            float s = Mathf.Clamp01((time - combo["release"]) / (combo["drill"] - combo["release"]));
            float radius = combo["loopRadius"];
            // Lifts every point to flightHeight plus core height, so the returned point is where
            // the body's core should be.
            Vector3 banked = Vector3.up * (combo["flightHeight"] + coreOffset.y);
            // Loop start: one radius behind the target, opposite `forward`; angle 0 of the spiral
            // lands here with r equal to radius, so the two legs join.
            Vector3 ahead = target - forward * radius + banked;
            if (s < approachShare)
                return Vector3.Lerp(releaseFeet + coreOffset, ahead, s / approachShare);
            // Example: s = 0.5 gives lap ≈ 0.41, so r ≈ 0.79 of the radius; at s = 1, r is half
            // the radius.
            float lap = (s - approachShare) / (1f - approachShare);
            float angle = 360f * combo["loopTurns"] * lap;
            float r = radius * Mathf.Lerp(1f, 0.5f, lap);
            // Rotates the backward offset about world up, `loopTurns` full turns over the spiral.
            return target + Quaternion.AngleAxis(angle, Vector3.up) * -forward * r + banked;
        }
        void Henge()
        {
            Puff(characterBody.corePosition, 1.3f);
            ChildLocator cl = GetModelChildLocator();
            foreach (string name in hiddenRenderers)
            {
                // Without a ChildLocator nothing is hidden and the list stays empty.
                Transform child = cl ? cl.FindChild(name) : null;
                if (child && child.gameObject.activeSelf) { child.gameObject.SetActive(false); hidden.Add(child.gameObject); }
            }
            SetHidden(true);
            // Starts the fuma's travel tracking at the hand, so its first Update measures no jump.
            lastCore = Hand();
            if (ShippudenAssets.fumaShurikenPrefab)
            {
                fuma = Object.Instantiate(ShippudenAssets.fumaShurikenPrefab, lastCore, Quaternion.LookRotation(forward));
                spin = fuma.transform.Find("Spin");
                fuma.transform.localScale = Vector3.one * 0.85f;
                // Publishes the fuma's transform on this gameObject under the key "Fuma".
                Kizuna.Publish(gameObject, "Fuma", fuma.transform);
            }
        }
        Vector3 Hand()
        {
            Transform point = PartnerChild("ChidoriPoint");
            // Without the partner's ChidoriPoint, falls back to half a unit ahead of the partner's
            // core, with this body's core passed as PartnerCore's fallback.
            return point ? point.position : PartnerCore(characterBody.corePosition) + forward * 0.5f;
        }
        void Release()
        {
            // From here Update follows the body core instead of the hand.
            flying = true;
            // Feet placed so the core lands on the hand, where the fuma already sits.
            releaseFeet = Hand() - coreOffset;
            lastCore = Hand();
            // Only the authority moves the body and builds the attack, so on other clients
            // `attack` stays null and Cut does nothing.
            if (isAuthority)
            {
                TeleportHelper.TeleportBody(characterBody, releaseFeet);
                if (characterMotor) characterMotor.velocity = Vector3.zero;
                attack = new OverlapAttack
                {
                    damageType = DamageTypeCombo.GenericUtility,
                    attacker = gameObject, inflictor = gameObject, teamIndex = GetTeam(),
                    damage = combo["fumaDamage"] * damageStat,
                    procCoefficient = 1f,
                    hitEffectPrefab = ShippudenAssets.hitSparkEffect,
                    pushAwayForce = 400f,
                    hitBoxGroup = FindHitBoxGroup("FumaGroup"),
                    isCrit = RollCrit(),
                    impactSound = ShippudenAssets.fumaHitSoundEvent ? ShippudenAssets.fumaHitSoundEvent.index : NetworkSoundEventIndex.Invalid
                };
                KizunaMarks.Mark(attack, KizunaMarks.enton);
            }
            Util.PlaySound(ShippudenSounds.fumaThrow, gameObject);
            // Stopped in ComeOut, or in OnExit if the state ends before then.
            Util.PlaySound(flightLoop, gameObject);
        }
        void Cut()
        {
            // Every body in the overlap counts once, however many of its
            // hurtboxes overlap.
            if (attack == null || hitCount >= combo["maxHits"]) return;
            hits.Clear();
            attack.Fire(hits);
            HashSet<HealthComponent> got = new HashSet<HealthComponent>();
            foreach (HurtBox box in hits)
                if (box && box.healthComponent) got.Add(box.healthComponent);
            hitCount += got.Count;
        }
        public override void Update()
        {
            base.Update();
            if (fuma)
            {
                // The fuma sits at the partner's hand before the release and
                // at the body's core after it, turned along its level travel.
                Vector3 pos = flying ? characterBody.corePosition : Hand();
                Vector3 travel = pos - lastCore;
                lastCore = pos;
                // Flattened so the fuma stays level while the body climbs or drops.
                travel.y = 0f;
                // When it barely moved (held still in the hand), keeps facing `forward` instead of
                // normalizing a near-zero vector.
                Vector3 dir = travel.sqrMagnitude > 0.0001f ? travel.normalized : forward;
                Vector3 planeUp = Vector3.Cross(Vector3.up, dir);
                // Since `dir` is level and unit length, the up vector works out to world up, so
                // the fuma points along its travel.
                fuma.transform.SetPositionAndRotation(pos, Quaternion.LookRotation(dir, Vector3.Cross(dir, planeUp)));
                // 900 degrees per second in flight, 300 while held.
                if (spin) spin.Rotate(0f, 2.5f * (flying ? 360f : 120f) * Time.deltaTime, 0f, Space.Self);
            }
            if (orb)
            {
                float size = orbSize * 1.4f;
                // Grows at four times full size per second: from 0.7 set in ComeOut to 2.8 in
                // about 0.19 s.
                orb.transform.localScale = Vector3.one * Mathf.MoveTowards(orb.transform.localScale.x, size, size * Time.deltaTime * 4f);
            }
        }
        void ComeOut()
        {
            out_ = true;
            Util.PlaySound(flightLoopStop, gameObject);
            // Nulled so Update and OnExit skip it.
            if (fuma) Object.Destroy(fuma);
            fuma = null;
            Show();
            // At core height above the teleport point, where the body will appear.
            Puff(target + Vector3.up * (combo["drillHeight"] + coreOffset.y), 1.5f);
            if (isAuthority)
            {
                // Feet teleport; the descent in FixedUpdate starts from this same point.
                TeleportHelper.TeleportBody(characterBody, target + Vector3.up * combo["drillHeight"]);
                if (characterMotor) characterMotor.velocity = Vector3.zero;
            }
            PlayCrossfade("FullBody, Override", "RasenganAirFall", 0.08f);
            Util.PlaySound(ShippudenSounds.rasenganForm, gameObject);
            Transform point = FindModelChild("RasenganPoint");
            if (point && ShippudenAssets.rasenganOrbPrefab)
            {
                orb = Object.Instantiate(ShippudenAssets.rasenganOrbPrefab, point);
                orb.transform.localPosition = Vector3.zero;
                orb.transform.localScale = Vector3.one * 1.4f * 0.5f;
            }
        }
        void Show()
        {
            // Empties the list after, so the second call from OnExit does nothing more than
            // SetHidden(false).
            foreach (GameObject each in hidden)
                if (each) each.SetActive(true);
            hidden.Clear();
            SetHidden(false);
        }
        void Drill(int index)
        {
            // Half a unit above the target, where every drill tick hits.
            Vector3 at = target + Vector3.up * 0.5f;
            if (isAuthority)
            {
                BlastAttack blast = FinalBlast(DamageTypeCombo.GenericSpecial);
                blast.position = at;
                blast.radius = 5f;
                // Each tick deals 0.75 of damage with no force, so the target stays under the
                // descent.
                blast.baseDamage = damageStat * 0.75f;
                blast.procCoefficient = 0.5f;
                blast.baseForce = 0f;
                blast.Fire();
            }
            if (ShippudenAssets.hitSparkEffect)
                EffectManager.SpawnEffect(ShippudenAssets.hitSparkEffect,
                    new EffectData { origin = at + Random.insideUnitSphere * 0.5f, scale = 1.6f }, false);
            // Sound on ticks 0 and 2 only, so two of the four.
            if (index % 2 == 0 && ShippudenAssets.comboHitSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.comboHitSoundEvent.index, at, false);
        }
        void Burst()
        {
            if (orb) Destroy(orb);
            if (isAuthority)
            {
                DamageTypeCombo type = DamageTypeCombo.GenericSpecial;
                type.damageType |= DamageType.Stun1s;  // the finish stuns
                // Position and radius are left as FinalBlast sets them; only force is changed,
                // with a 2000 upward bonus.
                BlastAttack blast = FinalBlast(type);
                blast.baseForce = 1800f;
                blast.bonusForce = Vector3.up * 2000f;
                blast.Fire();
            }
            if (ShippudenAssets.rasenganBlastEffect)
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData { origin = target + Vector3.up, scale = combo.radius * 0.8f }, false);
            if (ShippudenAssets.impactEffect)
                EffectManager.SpawnEffect(ShippudenAssets.impactEffect, new EffectData { origin = target, scale = combo.radius * 0.7f }, false);
            if (ShippudenAssets.rasenganBlastSoundEvent)
                EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, target, false);
            ShakeEmitter.CreateSimpleShakeEmitter(target, new Wave { amplitude = 5f, frequency = 25f }, 0.6f, combo.radius * 4f, true);
        }
        public override void OnExit()
        {
            // The fuma still exists only when the state ends before ComeOut, which is also when
            // the flight loop is still playing.
            if (fuma) { Destroy(fuma); Util.PlaySound(flightLoopStop, gameObject); }
            if (orb) Destroy(orb);
            // Brings back anything still hidden when the state is cut short.
            Show();
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.3f);
            base.OnExit();
        }
    }
}
