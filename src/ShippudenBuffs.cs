/*
 * Creates four buff definitions with shared orange and blue tints and stores them in static fields
 * for the survivor's other code. The bundle is used only to load the passive icon for the
 * clone-count and experience buffs; the learned and slowed buffs get no icon. Every buff except
 * experience is marked hidden, so only experience shows in the buff display.
 */
using NarutoShippudenMod.Modules;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenBuffs
    {
        public static BuffDef cloneCountBuff;
        public static BuffDef experienceBuff;
        public static BuffDef learnedBuff;
        public static BuffDef slowedBuff;

        public static void Init(AssetBundle assetBundle)
        {
            var orange = new Color(1f, 0.55f, 0.15f);
            var blue = new Color(0.45f, 0.75f, 1f);

            cloneCountBuff = Content.CreateAndAddBuff("NarutoShippudenCloneCount",
                assetBundle.LoadAsset<Sprite>("texNarutoShippudenPassiveIcon"), orange, true, false);
            cloneCountBuff.isHidden = true;

            experienceBuff = Content.CreateAndAddBuff("NarutoShippudenExperience",
                assetBundle.LoadAsset<Sprite>("texNarutoShippudenPassiveIcon"), blue, true, false);
            learnedBuff = Content.CreateAndAddBuff("NarutoShippudenLearned",
                null, blue, true, false);
            learnedBuff.isHidden = true;

            // The slowed buff passes false in the first flag, where the other three pass true.
            slowedBuff = Content.CreateAndAddBuff("NarutoShippudenSlowed",
                null, orange, false, false);
            slowedBuff.isHidden = true;
        }
    }
}
