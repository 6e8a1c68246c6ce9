/*
 * Runs on the server only: it adds stacks of the experience buff to the owner, each an 8s timed
 * buff with a cap of 10. It then sends the experience effect and sound to clients when those
 * assets are loaded. Clients and a missing owner get nothing.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Clones {
    // the clone's reward to Naruto: stacks of the experience buff for 8s, capped at 10
    public static class CloneExperience {
        public static void Grant(CharacterBody owner, int stacks = 1) {
            if (!NetworkServer.active || !owner) return;
            // One timed stack per pass, so stacks 3 makes three calls, each held to the cap of 10.
            for (int i = 0; i < stacks; i++) owner.AddTimedBuff(ShippudenBuffs.experienceBuff, 8f, 10);
            if (ShippudenAssets.experienceEffect) {
                var data = new EffectData {
                    origin = owner.corePosition,
                    rootObject = owner.gameObject
                };
                EffectManager.SpawnEffect(ShippudenAssets.experienceEffect, data, transmit: true);
            }
            if (ShippudenAssets.experienceSoundEvent) EffectManager.SimpleSoundEffect(ShippudenAssets.experienceSoundEvent.index, owner.corePosition, transmit: true);
        }
    }
}
