/*
 * Charges the Tailed Beast Bomb for bijuuCharge seconds while the rival holds still, growing a
 * ball in front of his mouth every frame. OnEnter records his combined health. On each fixed tick
 * the authority compares the loss since then with bijuuBreak times his full health. Once that is
 * reached it switches to BossBijuuBroken; otherwise it moves to BossBijuuFire when the time runs
 * out. OnExit destroys the ball whichever way the state ends.
 */
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // The Tailed Beast Bomb drawn for real: gathered in the mouth, fired three seconds
    // later. The player has that time to break it. The blast falls where the players
    // stand together, with the fox's explosion.
    public class BossBijuuCharge : FourState
    {
        private GameObject ball;
        private Transform mouth;
        private float startHealth;

        public override void OnEnter()
        {
            base.OnEnter();

            CharacterBody prey = TargetBody;
            Face(prey ? prey.footPosition : FloorCenter);

            Play("BossFourCharge", NarutoBossValues.bijuuCharge, 0.1f, "FourRoar");
            Say(NarutoVoiceLines.FourGrunt, true);
            Util.PlaySound(FourTailsSounds.roarStart, gameObject);
            Util.PlaySound(ShippudenSounds.rasenShurikenForm, gameObject);

            mouth = Child("FourMouth") ?? Child("Head");
            ball = BossVfx.BijuuBall(null, NarutoBossValues.bijuuChargeRadius);
            Place(0f);

            // This is the baseline for the break test; healing during the charge reduces the loss
            // that is counted.
            startHealth = healthComponent ? healthComponent.combinedHealth : 0f;
        }

        /// <summary>
        /// grown runs from 0 to 1, and both size and distance go from 0.15 to full. At grown 0.5
        /// the factor is 0.575, giving a scale of 0.575 and an offset of about 4.5 times (Forward +
        /// 0.3 up).
        /// </summary>
        private void Place(float grown)
        {
            if (!ball) return;

            Vector3 core = mouth ? mouth.position : characterBody.corePosition + Vector3.up * 2f;
            ball.transform.position = core + (Forward + Vector3.up * 0.3f) * 6f * 1.3f * Mathf.Lerp(0.15f, 1f, grown);
            ball.transform.localScale = Vector3.one * Mathf.Lerp(0.15f, 1f, grown);
        }

        public override void Update()
        {
            base.Update();
            Place(Mathf.Clamp01(age / NarutoBossValues.bijuuCharge));
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();

            if (!isAuthority) return;

            // hit for 8% of his whole health while charging, the ball is broken
            if (healthComponent && startHealth - healthComponent.combinedHealth >=
                NarutoBossValues.bijuuBreak * healthComponent.fullCombinedHealth)
            {
                outer.SetNextState(new BossBijuuBroken());
                return;
            }

            if (fixedAge >= NarutoBossValues.bijuuCharge)
                outer.SetNextState(new BossBijuuFire { target = target });
        }

        public override void OnExit()
        {
            if (ball) UnityEngine.Object.Destroy(ball);
            Release(0.05f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
