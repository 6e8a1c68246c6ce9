/*
 * Each frame this keeps a shadow clone's look in step with the buffs it carries. It reads the
 * cloak buff (counted only while the clone is alive) and the link buff, passes that to the model's
 * animator as 0, 1 or 2, and then turns on the ChildLocator children for one set only: the Kurama
 * pieces, the link pieces, or the owner's worn skin pieces. It remembers the last cloaked state so
 * that an effect spawns only when that state flips: a burst going in and a steam puff coming out.
 */
using System;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {
    // a shadow clone shows Kurama's pieces while cloaked, the link pieces while also linked,
    // and its owner's worn skin pieces otherwise
    public class KuramaCloneLook : MonoBehaviour {
        /// <summary>
        /// Cached once in Awake; the Unity bool test in LateUpdate also catches a destroyed body.
        /// </summary>
        private CharacterBody body;
        /// <summary>
        /// The cloaked state the last effect was spawned for. It starts false, so a clone that is
        /// cloaked on its first frame still gets the burst.
        /// </summary>
        private bool shown;

        private void Awake() => body = GetComponent<CharacterBody>();

        private void LateUpdate() {
            if (!body || !body.modelLocator || !body.modelLocator.modelTransform) {
                return;
            }
            // A dead clone counts as uncloaked even if it still holds the buff, so it goes back to
            // its skin pieces and puffs steam.
            bool cloaked = KuramaContent.Cloaked(body) && body.healthComponent && body.healthComponent.alive;
            // Linked implies cloaked, and a missing link buff definition leaves it false.
            bool linked = cloaked && LinkContent.cloneLinkBuff && body.HasBuff(LinkContent.cloneLinkBuff);
            Transform model = body.modelLocator.modelTransform;
            Animator animator = model.GetComponent<Animator>();
            if (animator) {
                // 1 cloaked, 2 linked
                animator.SetFloat(KuramaContent.definition.animatorParameter, cloaked ? (linked ? 2f : 1f) : 0f);
            }
            ChildLocator children = model.GetComponent<ChildLocator>();
            if (!children) {
                return;
            }
            bool changed = false;
            // A skin piece shows only if its name is in this list and the clone is uncloaked.
            string[] worn = ShippudenSkins.Worn(body);
            foreach (string name in KuramaContent.KuramaRenderers) {
                // The Kurama pieces show only in the plain cloak and give way to the link pieces
                // once linked.
                changed |= Show(children, name, cloaked && !linked);
            }
            foreach (string name in LinkContent.LinkRenderers) {
                changed |= Show(children, name, linked);
            }
            foreach (string name in ShippudenSkins.all) {
                changed |= Show(children, name, !cloaked && Array.IndexOf(worn, name) >= 0);
            }

            // Past this point the code runs only on the frame the cloaked state changes, not on
            // every frame it holds.
            if (cloaked == shown) {
                return;
            }
            shown = cloaked;
            // the swap is the form-in / form-out burst
            if (cloaked && ShippudenAssets.rasenganBlastEffect) {
                EffectManager.SpawnEffect(ShippudenAssets.rasenganBlastEffect, new EffectData {
                    origin = body.corePosition,
                    scale = 1.5f
                }, false);
            } else if (!cloaked && FourTailsContent.steamEffect) {
                EffectManager.SpawnEffect(FourTailsContent.steamEffect, new EffectData {
                    origin = body.corePosition
                }, false);
            }
        }

        /// <summary>
        /// Returns true only when it really flipped a child. A missing child, or one already in the
        /// wanted state, is left untouched, so calling this every frame doesn't repeat SetActive
        /// calls.
        /// </summary>
        private static bool Show(ChildLocator children, string name, bool on) {
            Transform child = children.FindChild(name);
            if (!child || child.gameObject.activeSelf == on) {
                return false;
            }
            child.gameObject.SetActive(on);
            return true;
        }
    }
}
