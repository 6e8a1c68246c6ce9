/*
 * Two entity states bracket a clone's life. The first holds for 0.3s after spawning and then hands
 * the state machine to its main state. The second hides the model at once, stops movement and
 * puffs on the server, then destroys the object after destroyDelay. Only the authority advances
 * the first state, and only the server destroys in the second.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using NarutoShippudenMod;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Clones {
    // the clone's entrance: a short hold before it takes its main state
    public class CloneAppear : BaseState {
        public override void FixedUpdate() {
            base.FixedUpdate();
            // The hold is timed on fixedAge, and only the authority makes the switch, so the
            // change starts on one side.
            if (isAuthority && base.fixedAge >= 0.3f) outer.SetNextStateToMain();
        }
        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Skill; }
    }

    // the clone's exit: hidden and stopped at once, with a puff, then destroyed after a short delay
    public class CloneVanish : BaseState {
        public static float destroyDelay = 0.1f;
        /// <summary>
        /// Set once so that any fixed steps before the object is actually gone don't call Destroy
        /// again.
        /// </summary>
        bool destroyed;
        public override void OnEnter() {
            base.OnEnter();
            if (base.modelLocator && base.modelLocator.modelTransform) base.modelLocator.modelTransform.gameObject.SetActive(false);
            if (base.characterMotor) base.characterMotor.enabled = false;
            if (NetworkServer.active) ShadowClones.Puff(base.characterBody.corePosition, 1.2f);
        }
        public override void FixedUpdate() {
            base.FixedUpdate();
            if (NetworkServer.active && !destroyed && base.fixedAge >= destroyDelay) {
                destroyed = true;
                Destroy(base.gameObject);
            }
        }
        /// <summary>
        /// Death priority, so nothing below a death can cut the exit short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Death; }
    }
}
