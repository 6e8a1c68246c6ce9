/*
 * Ends a broken Tailed Beast Bomb charge. Every peer plays the fall, the hurt line and the blast
 * sound. Only the server spawns the explosion at the mouth, shakes the camera and applies the
 * self-inflicted damage. The rival then stays held until bijuuStun seconds have passed, when the
 * authority returns him to his main state.
 */
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // The Tailed Beast Bomb torn apart before it fell: it blows up at his mouth
    // and costs the rival a tenth of his health.
    public class BossBijuuBroken : FourState
    {
        public override void OnEnter()
        {
            base.OnEnter();

            Play("BossFourDown", 0.8f, 0.05f, "FourLand");
            Say(NarutoVoiceLines.FourHurt, true);
            Util.PlaySound(FourTailsSounds.explosion, gameObject);

            if (!NetworkServer.active) return;

            // The blast point is the FourMouth child, else Head, else his core, pushed 4 units
            // forward.
            Transform mouth = Child("FourMouth") ?? Child("Head");
            Vector3 at = (mouth ? mouth.position : characterBody.corePosition) + Forward * 4f;

            if (FourTailsContent.explosionEffect)
                EffectManager.SpawnEffect(FourTailsContent.explosionEffect,
                    new EffectData { origin = at, scale = 9f }, true);
            BossStrike.Shake(at, 5f, 0.8f, 160f);

            // The damage scales with fullCombinedHealth rather than current health, so the cost is
            // the same share however worn down he is. With attacker null and procCoefficient 0, no
            // player is credited and nothing procs.
            if (healthComponent)
                healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = null,
                    inflictor = gameObject,
                    damage = healthComponent.fullCombinedHealth * NarutoBossValues.bijuuSelfDamage,
                    crit = false,
                    position = at,
                    force = Vector3.zero,
                    procCoefficient = 0f,
                    damageType = DamageType.BypassArmor | DamageType.BypassBlock,
                    damageColorIndex = DamageColorIndex.WeakPoint
                });
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();

            if (isAuthority && fixedAge >= NarutoBossValues.bijuuStun)
                outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            Release(0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
