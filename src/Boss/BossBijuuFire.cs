/*
 * Throws the charged Tailed Beast Bomb and sets off its delayed blast. A ball sits at the mouth
 * until fireAt, 0.35 seconds in. At that point every peer removes it and plays the roar and the
 * throw, while only the server runs Fire. Fire aims at the average position of nearby players,
 * shows a warning circle, sends the flying ball and schedules Explode after bijuuFlight seconds.
 * The authority leaves for the main state at one second, which can be before the blast lands, so
 * Explode works only from the owner and point it was given.
 */
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // The Tailed Beast Bomb falling on the arena: it lands in the middle of the
    // players near the target, then the fox's explosion, burning.
    public class BossBijuuFire : FourState
    {
        private const float duration = 1f;
        private const float fireAt = 0.35f;

        private GameObject ball;
        private Transform mouth;
        private bool fired;

        public override void OnEnter()
        {
            base.OnEnter();

            Play("BossFourFire", duration, 0.05f, "FourRoar");
            mouth = Child("FourMouth") ?? Child("Head");
            ball = BossVfx.BijuuBall(null, NarutoBossValues.bijuuBallRadius);
            if (ball) ball.transform.position = Mouth();
        }

        private Vector3 Mouth()
        {
            Vector3 core = mouth ? mouth.position : characterBody.corePosition + Vector3.up * 2f;
            return core + Forward * 4f * 1.3f;
        }

        public override void Update()
        {
            base.Update();
            // The ball follows the mouth every frame until the shot is fired, after which it is
            // gone.
            if (ball && !fired) ball.transform.position = Mouth();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();

            if (!fired && fixedAge >= fireAt)
            {
                fired = true;

                if (ball) Destroy(ball);
                Say(NarutoVoiceLines.FourRoar, false);
                Util.PlaySound(FourTailsSounds.handThrow, gameObject);

                if (NetworkServer.active) Fire();
            }

            // This check runs after the fire check, so at one second the shot has already gone.
            if (isAuthority && fixedAge >= duration)
                outer.SetNextStateToMain();
        }

        private void Fire()
        {
            CharacterBody prey = TargetBody;

            // aimed at the middle of the players near the target
            Vector3 middle = Vector3.zero;
            int gauged = 0;

            // Averages the feet of player-controlled foes within 25 units of the target, compared
            // squared against 625; with no target, every player foe counts. Two players at x 0 and
            // x 10 give a point at x 5.
            foreach (CharacterBody body in NarutoBossBrain.Foes(GetTeam()))
            {
                if (!body.isPlayerControlled) continue;
                if (prey && (body.footPosition - prey.footPosition).sqrMagnitude >
                    25f * 25f)
                    continue;

                middle += body.footPosition;
                gauged++;
            }

            // If no player was counted, the blast aims at the target's feet, else at the floor's
            // center.
            Vector3 at = gauged > 0 ? middle / gauged : (prey ? prey.footPosition : FloorCenter);
            at = BossVfx.Ground(at, 4f, 60f);

            BossVfx.Warn(BossVfx.Shape.Circle, at, Vector3.forward, NarutoBossValues.bijuuRadius,
                NarutoBossValues.bijuuFlight, BossVfx.red);
            BossVfx.Bijuu(Mouth(), at, NarutoBossValues.bijuuFlight, NarutoBossValues.bijuuBallRadius);

            // The body is captured now so the delayed blast still knows its owner after this state
            // has exited.
            CharacterBody owner = characterBody;
            BossStrike.After(NarutoBossValues.bijuuFlight, () => Explode(owner, at));
        }

        // The fox's explosion: a strong blast at its heart and a weaker one in the
        // ring around it, both burning, and only to those in the open.
        internal static void Explode(CharacterBody owner, Vector3 at)
        {
            // The owner may be destroyed during the flight; in that case there is no blast and no
            // effects.
            if (!owner) return;

            DamageTypeCombo combo = Burning(DamageTypeCombo.GenericSpecial);
            Vector3 heart = at + Vector3.up * 3f;

            // The inner blast hits bodies inside bijuuRadius that have a clear line from the
            // heart, 3 units above the ground point.
            BossStrike.Hit(owner,
                body => BossStrike.InCircle(at, NarutoBossValues.bijuuRadius, body,
                    14f, 8f)
                        && BossStrike.Exposed(heart, body),
                NarutoBossValues.bijuuDamage, BossStrike.Away(at, NarutoBossValues.bijuuForce,
                    1500f),
                combo, 1f);

            // The outer ring leaves out anyone inside the inner circle, so no body takes both
            // hits; a body inside that circle but not exposed takes neither.
            BossStrike.Hit(owner,
                body => BossStrike.InCircle(at, NarutoBossValues.bijuuOuterRadius, body,
                           20f, 10f)
                        && !BossStrike.InCircle(at, NarutoBossValues.bijuuRadius, body,
                           14f, 8f)
                        && BossStrike.Exposed(heart, body),
                NarutoBossValues.bijuuOuterDamage, BossStrike.Away(at, 1600f, 600f),
                combo, 0.5f);

            if (FourTailsContent.explosionEffect)
                EffectManager.SpawnEffect(FourTailsContent.explosionEffect,
                    new EffectData { origin = at, scale = NarutoBossValues.bijuuRadius }, true);
            if (FourTailsContent.craterEffect)
                EffectManager.SpawnEffect(FourTailsContent.craterEffect,
                    new EffectData { origin = at, scale = 14.400001f }, true);
            if (FourTailsContent.explosionSound)
                EffectManager.SimpleSoundEffect(FourTailsContent.explosionSound.index, at, true);

            BossStrike.Shake(at, 6f, 1f, 160f);
        }

        public override void OnExit()
        {
            if (ball) Destroy(ball);
            Release(0.1f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
