/*
 * Runs on her body on the server and works once every regenInterval rather than every physics
 * step. Each tick it decides whether the cloak is on (transformed, or holding the shared buff, and
 * alive either way) and whether LinkContent reports stage 1. It brings every clone's cloak and
 * link buffs into line with that, then heals her and nearby teammates while the cloak lasts. The
 * tick that finds the cloak off strips the clone buffs and then disables the component;
 * KuramaContent.Link turns it back on.
 */
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {
    // server-side upkeep of everything tied to her: her 1.5%/s regeneration, the 1%/s for
    // nearby allies, and the cloak/link hand-off to her clones.
    public class KuramaLink : MonoBehaviour {
        private CharacterBody body;
        /// <summary>
        /// Starts at zero, so the first tick is immediate. After a re-enable the first tick waits a
        /// full interval, because the disabling tick reset it.
        /// </summary>
        private float timer;

        private void Awake() => body = GetComponent<CharacterBody>();

        private void FixedUpdate() {
            if (!NetworkServer.active || !body) {
                return;
            }
            timer -= Time.fixedDeltaTime;
            if (timer > 0f) {
                return;
            }
            // slow enough that a clone-less form isn't ticking every frame
            timer = KuramaStaticValues.regenInterval;

            bool alive = body.healthComponent && body.healthComponent.alive;
            bool transformed = KuramaContent.IsTransformed(body) && alive;
            // The shared buff keeps the clones cloaked after the form ends, but gives her no
            // self-healing.
            bool cloakOn = transformed || (alive && KuramaContent.Shared(body));
            bool stageTwo = cloakOn && LinkContent.Stage(body) == 1;

            foreach (CharacterBody clone in ShadowClones.CloneBodiesOf(body)) {
                // Marking stats dirty lets CloneStats and the attack-speed hook recompute at once.
                if (cloakOn && !clone.HasBuff(KuramaContent.cloneCloakBuff)) {
                    clone.AddBuff(KuramaContent.cloneCloakBuff);
                    clone.MarkAllStatsDirty();
                } else if (!cloakOn && clone.HasBuff(KuramaContent.cloneCloakBuff)) {
                    clone.RemoveBuff(KuramaContent.cloneCloakBuff);
                    clone.MarkAllStatsDirty();
                }
                if (LinkContent.cloneLinkBuff && stageTwo != clone.HasBuff(LinkContent.cloneLinkBuff)) {
                    if (stageTwo) {
                        clone.AddBuff(LinkContent.cloneLinkBuff);
                    } else {
                        clone.RemoveBuff(LinkContent.cloneLinkBuff);
                    }
                }
            }
            // Runs after the clone loop, so the last tick still takes the cloak off every clone
            // before stopping.
            if (!cloakOn) {
                enabled = false;
                return;
            }

            // she heals herself only while transformed; players within 20m heal too, and in
            // her second phase any ally within 25m
            HealthComponent health = body.healthComponent;
            if (transformed) {
                // Scaling by the interval keeps the per-second rate: for example, 1000 full health
                // at 0.015 per second with a 0.5 s interval heals 7.5 per tick.
                health.Heal(health.fullHealth * KuramaStaticValues.regenPerSecond * KuramaStaticValues.regenInterval, default(ProcChainMask), false);
            }
            // A body with no team component searches TeamIndex.None.
            TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
            float allyRange = stageTwo ? LinkStaticValues.allyCloakRadius : KuramaStaticValues.allyRegenRadius;
            float range2 = allyRange * allyRange;
            float fraction = KuramaStaticValues.allyRegenPerSecond * KuramaStaticValues.regenInterval;
            foreach (TeamComponent mate in TeamComponent.GetTeamMembers(team)) {
                CharacterBody ally = mate ? mate.body : null;
                // Skips her, the dead, non-players outside stage two, and anyone beyond the
                // radius, compared squared to avoid a square root.
                if (!ally || ally == body || !ally.healthComponent || !ally.healthComponent.alive
                    || (!stageTwo && !ally.isPlayerControlled)
                    || (ally.corePosition - body.corePosition).sqrMagnitude > range2) {
                    continue;
                }
                ally.healthComponent.Heal(ally.healthComponent.fullHealth * fraction, default(ProcChainMask), false);
                // and in phase two she cloaks them too
                if (stageTwo && LinkContent.allyCloakBuff) {
                    // Re-added on each tick that reaches the ally, so it lapses 1.5 s after the
                    // last one.
                    ally.AddTimedBuff(LinkContent.allyCloakBuff, 1.5f);
                }
            }
        }
    }
}
