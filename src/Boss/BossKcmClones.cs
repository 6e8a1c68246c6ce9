/*
 * Summons shadow clones. After a sealing animation, the server spawns a fan of cloaked Army clones
 * in front of the boss at 0.605 seconds, each with a fraction of his full health. The batch size
 * grows with living players and is capped by the golden clones already present. The authority
 * returns to the main state after clonesSeal.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // Clone summoning: cloaked clones at a small share of his health, never more than three at once.
    public class BossKcmClones : BossState
    {
        /// <summary>
        /// Latched on every machine so the summon runs once per entry. Only the server actually
        /// calls it.
        /// </summary>
        private bool called;

        public override void OnEnter()
        {
            base.OnEnter();
            Play("BossSeal", NarutoBossKcmValues.clonesSeal, 0.1f, "ShadowSeal");
            Say(NarutoVoiceLines.MultiClone, true);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Hold();
            if (!called && this.fixedAge >= 0.605f)
            {
                called = true;
                if (NetworkServer.active) Call();
            }
            if (isAuthority && this.fixedAge >= NarutoBossKcmValues.clonesSeal) outer.SetNextStateToMain();
        }

        private void Call()
        {
            // Player count is at least 1, and falls back to 1 without a run.
            int players = Mathf.Max(1, Run.instance ? Run.instance.livingPlayerCount : 1);
            int existing = NarutoBossKcm.GoldenClones(characterBody).Count;
            // With clonesCount c, three living players and e existing golden clones, the count is
            // min(c+2, clonesMax−e). A zero or negative result spawns nothing.
            int count = Mathf.Min(NarutoBossKcmValues.clonesCount + (players - 1), NarutoBossKcmValues.clonesMax - existing);
            HealthComponent health = characterBody.healthComponent;
            // Each clone gets at least 1 health, or 100 when the boss has no health component.
            float hp = health ? Mathf.Max(1f, health.fullHealth * NarutoBossKcmValues.clonesHealth) : 100f;
            Vector3 facing = Forward;
            for (int i = 0; i < count; i++)
            {
                // Spreads clones 70 degrees apart, centred on the facing direction. Three clones
                // sit at −70, 0 and 70 degrees, and two at −35 and 35.
                float angle = (i - (count - 1) / 2f) * 70f;
                Vector3 at = BossVfx.Ground(characterBody.footPosition +
                    Quaternion.AngleAxis(angle, Vector3.up) * facing * 5f, 4f, 10f);
                CharacterBody clone = NarutoBossClones.Summon(characterBody, at, facing,
                    BossCloneRole.Role.Army, hp);
                if (clone)
                {
                    if (KuramaContent.cloneCloakBuff) clone.AddBuff(KuramaContent.cloneCloakBuff);
                    ShadowClones.Puff(clone.corePosition, 1.4f);
                }
            }
        }

        public override void OnExit()
        {
            Release(0.2f);
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }
    }
}
