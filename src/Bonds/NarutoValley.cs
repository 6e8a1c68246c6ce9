/*
 * Defines the actor that KizunaValley registers under the key "Shippuden". Its constructor sets
 * the hand anchor, the orb prefab, orb scale and growth, the glow colour and the lunge clip. Its
 * overrides supply the model and a perch pose, plus the sounds and effects for the formed, met,
 * burst and puff hooks.
 */
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using KizunaMod;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Bonds
{
    public class NarutoValley : KizunaValleyActor
    {
        internal static void Register()
        {
            // The factory lambda builds a fresh actor on each call rather than sharing one
            // instance.
            KizunaValley.Register("Shippuden", true, () => new NarutoValley());
        }

        public NarutoValley()
        {
            handChild = "RasenganPoint";
            jutsuPrefab = ShippudenAssets.rasenganOrbPrefab;
            jutsuScale = 1.12f;
            jutsuGrowth = 1.6f;
            glow = new Color(0.45f, 0.7f, 1f);
            lunge = new ValleyClip("RasenganDash", 0f, -1f, true, 0.3f);
        }

        protected override GameObject MakeModel()
        {
            GameObject body = BodyCatalog.FindBodyPrefab("QuaneniaNarutoShippudenBody");
            SurvivorDef survivor = SurvivorCatalog.FindSurvivorDefFromBody(body);
            Animator animator = survivor && survivor.displayPrefab
                ? survivor.displayPrefab.GetComponentInChildren<Animator>(true)
                : null;
            // Every clip is scanned without breaking, so if several are named MenuIdle the last
            // one wins. If the body, survivor, display prefab or controller is missing, perchPose
            // is left untouched.
            if (animator && animator.runtimeAnimatorController)
                foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
                    if (clip && clip.name == "MenuIdle")
                    {
                        perchPose = clip;
                    }
            return ModelOf(body, "FourTailsChakra");
        }

        protected override void Formed()
        {
            Sound(ShippudenSounds.rasenganForm);
        }

        protected override void Met()
        {
            Sound(ShippudenSounds.comboFinisherHit);
        }

        protected override void Burst()
        {
            // Both effects scale with the stage's character scale; for example, a scale of 2 gives
            // 3.6 for the blast and 2.6 for the impact.
            Effect(ShippudenAssets.rasenganBlastEffect, stage.Core, 1.8f * stage.CharacterScale);
            Effect(ShippudenAssets.impactEffect, stage.Core, 1.3f * stage.CharacterScale);
            Sound(ShippudenSounds.rasenganBlast);
        }

        protected override void Puff(Vector3 at, float size)
        {
            Effect(ShippudenAssets.clonePuffEffect, at, 1.2f * size, default(Vector3), true);
        }
    }
}
