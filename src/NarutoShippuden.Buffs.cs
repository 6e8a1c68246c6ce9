/*
 * Creates the survivor's five BuffDefs from the asset bundle and stores them in static fields for
 * other code. Only the experience buff stays visible; the other four are hidden, so the null icons
 * given to three of them never show.
 */
using R2API;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenBuffs
    {
        /// <summary>
        /// These fields are null until Init runs.
        /// </summary>
        public static BuffDef cloneCountBuff;
        public static BuffDef experienceBuff;
        public static BuffDef learnedBuff;
        public static BuffDef slowedBuff;
        public static BuffDef listeningBuff;

        public static void Init(AssetBundle assetBundle)
        {
            Color orange = new Color(1f, 0.55f, 0.15f);
            Color blue = new Color(0.45f, 0.75f, 1f);
            // The clone count reuses the passive icon but is hidden right after it is created.
            cloneCountBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenCloneCount",
                assetBundle.LoadAsset<Sprite>("texNarutoShippudenPassiveIcon"),
                orange, true, false);
            cloneCountBuff.isHidden = true;

            // Shares the clone counter's icon, but in blue, and is the only buff left shown.
            experienceBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenExperience",
                assetBundle.LoadAsset<Sprite>("texNarutoShippudenPassiveIcon"),
                blue, true, false);

            learnedBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenLearned", null, blue, true, false);
            learnedBuff.isHidden = true;

            slowedBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenSlowed", null, orange, false, false);
            slowedBuff.isHidden = true;

            listeningBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenListening", null, blue, false, false);
            listeningBuff.isHidden = true;
        }
    }
}
