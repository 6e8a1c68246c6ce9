/*
 * A two-hit mid-air melee state whose animation, hitbox window and duration are picked by the
 * networked hit index. On the authority, OnEnter computes a lunge toward the best-aimed enemy and
 * looks up the AirChain. FixedUpdate then spends that lunge as root motion over the first 30% of
 * the move, and holds vertical speed up while steering or while the chain reports a strike.
 * Landing a hit notifies the chain. AirFollow.Lunge does the target search and returns an offset
 * that stops just short of the target.
 */
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.BaseStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using EntityStates;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    public class AirUzumaki : BaseMeleeAttack
    {
        public int hit;//What attack are we on
        private static readonly string[] states = new string[] { "AirUzumaki1", "AirUzumaki2" };//animation state names to select animation based off hit
        private static readonly float[] hitStarts = new float[] { 0.2f, 0.06f };//When do we start enabling the hitbox
        private static readonly float[] hitEnds = new float[] { 0.45f, 0.35f };//When do we disable the hitbox

        private Vector3 lunge;
        private AirChain chain;

        public override void OnEnter()
        {
            // Keeps the index inside the two-entry tables below, so an out-of-range value from a
            // caller or the network plays the nearest valid hit instead of indexing out of bounds.
            hit = Mathf.Clamp(hit, 0, 1);
            if (base.isAuthority)
            {
                // Only the authority searches; on other copies lunge stays zero and chain stays
                // null.
                lunge = AirFollow.Lunge(base.characterBody, GetAimRay(), GetTeam(),
                    range: 10f, angle: 25f, stop: 2f, max: 5f);
                chain = AirChain.Get(gameObject);
            }
            bool clone = ShadowClones.IsClone(characterBody);
            hitboxGroupName = "UzumakiWideGroup";

            damageType = DamageTypeCombo.GenericPrimary;
            damageCoefficient = clone ? 1.2f : 1.5f;
            procCoefficient = 1;
            pushForce = 250f;
            bonusForce = Vector3.zero;

            baseDuration = ShippudenStaticValues.airComboDurations[hit];
            attackStartPercentTime = hitStarts[hit];
            attackEndPercentTime = hitEnds[hit];
            earlyExitPercentTime = 0.65f;
            hitStopDuration = 0.04f;
            attackRecoil = 0.4f;
            hitHopVelocity = 6f;

            swingSoundString = ShippudenSounds.comboSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = null;
            hitEffectPrefab = ShippudenAssets.hitSparkEffect;
            impactSound = ShippudenAssets.comboHitSoundEvent.index;
            playbackRateParam = "Roll.playbackRate";

            base.OnEnter();

            StormVoice.Say(gameObject, NarutoVoiceLines.Grunt, 0.25f, false);

            if (hit == 1 && !clone)
            {
                // Retimes the scenic clone to this swing: a 0.8s clip in a 0.4s move gives scale
                // 2, so the clone's lifetime is its own clip length halved.
                var clipDuration = ShippudenAnimator.ClipLength(states[hit]);
                float scale = clipDuration / duration;
                ScenicClone.Spawn(GetModelTransform(), "AirUzumaki2Clone",
                    ShippudenAnimator.ClipLength("AirUzumaki2Clone") / scale, scale, 0);
            }
        }

        protected override void PlayAttackAnimation()
        {
            string state = ShippudenAnimator.Resolve(animator, "FullBody, Override", states[hit], "BufferEmpty");
            PlayCrossfade("FullBody, Override", state, "Roll.playbackRate", duration, 0.06f);
        }

        //steer onto the target through the mid air windup + swing
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority || !characterMotor || characterMotor.isGrounded || inHitPause) return;
            float lungeWindow = duration * 0.3f;//first 30% of the move carries the steering
            bool steering = lunge != Vector3.zero && stopwatch < lungeWindow;
            if (steering)
            {
                // Each tick adds the fraction dt/lungeWindow of the lunge, so the whole offset is
                // applied by the end of the window. For example, with duration 0.5 the window is
                // 0.15s, and each 0.02s tick adds 2/15 of it.
                characterMotor.rootMotion += lunge * (Time.fixedDeltaTime / lungeWindow);
            }
            else if (!chain || !chain.Striking(0.6f)) return;
            Vector3 vel = characterMotor.velocity;
            // While steering, falling is cancelled entirely; otherwise the drop is capped at 2
            // units per second.
            vel.y = Mathf.Max(vel.y, steering ? 0 : -2f);//rising windup / tiny held drop so gravity ramp-ups don't eat the swing
            characterMotor.velocity = vel;
        }

        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();
            if (chain) chain.Struck();
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(hit);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            hit = reader.ReadInt32();
        }
    }

    //shared target steering for the air chains - almost-contact stop distance
    internal static class AirFollow
    {
        /// <summary>
        /// Finds the enemy closest in angle to the aim ray, within range and line of sight, and
        /// returns the move that brings the body to stop units short of it, capped at max. With
        /// stop 2 and max 5, a target 6 away gives 4 along the direction, one 10 away gives 5, and
        /// one under 2 away gives zero. With no target, it returns zero.
        /// </summary>
        public static Vector3 Lunge(CharacterBody body, Ray aim, TeamIndex team,
            float range, float angle, float stop, float max)
        {
            if (!body) return Vector3.zero;
            var search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(team),
                filterByLoS = true,
                searchOrigin = aim.origin,
                searchDirection = aim.direction,
                sortMode = BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = range,
                maxAngleFilter = angle
            };
            search.RefreshCandidates();
            // Drops the caster from the results so the lunge can't target itself.
            search.FilterOutGameObject(body.gameObject);
            var target = System.Linq.Enumerable.FirstOrDefault(search.GetResults());
            if (!target) return Vector3.zero;
            Vector3 toTarget = target.transform.position - body.corePosition;
            float distance = toTarget.magnitude;
            // Guards the division below against a target sitting on the core position.
            if (distance < 0.01f) return Vector3.zero;
            return (toTarget / distance) * Mathf.Clamp(distance - stop, 0, max);
        }
    }
}
