using System;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    /// <summary>
    /// Everything the plug-in adds to the game goes through here, to R2API's ContentAddition.
    /// The game builds its catalogs from it once all plug-ins have loaded, so indices (buffs,
    /// sounds, bodies) are only valid after that.
    /// </summary>
    internal static class Content
    {
        public static void AddCharacterBodyPrefab(GameObject bodyPrefab)
        {
            ContentAddition.AddBody(bodyPrefab);
        }

        public static void AddMasterPrefab(GameObject masterPrefab)
        {
            ContentAddition.AddMaster(masterPrefab);
        }

        public static void AddProjectilePrefab(GameObject projectilePrefab)
        {
            ContentAddition.AddProjectile(projectilePrefab);
        }

        public static void AddSurvivorDef(SurvivorDef survivorDef)
        {
            ContentAddition.AddSurvivorDef(survivorDef);
        }

        public static void AddSkillDef(SkillDef skillDef)
        {
            ContentAddition.AddSkillDef(skillDef);
        }

        public static void AddSkillFamily(SkillFamily skillFamily)
        {
            ContentAddition.AddSkillFamily(skillFamily);
        }

        public static void AddEntityState(Type entityStateType)
        {
            ContentAddition.AddEntityState(entityStateType, out _);
        }

        public static void AddItemDef(ItemDef itemDef)
        {
            ContentAddition.AddItemDef(itemDef);
        }

        public static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack = false, bool isDebuff = false)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            buffDef.iconSprite = buffIcon;

            ContentAddition.AddBuffDef(buffDef);
            return buffDef;
        }

        /// <summary>
        /// The game makes the effect's EffectDef from the prefab (its EffectComponent says how it
        /// is placed).
        /// </summary>
        public static void CreateAndAddEffectDef(GameObject effectPrefab)
        {
            ContentAddition.AddEffect(effectPrefab);
        }

        public static NetworkSounds CreateAndAddNetworkSounds(string eventName)
        {
            NetworkSounds networkSounds = ScriptableObject.CreateInstance<NetworkSounds>();
            networkSounds.name = eventName;
            networkSounds.eventName = eventName;

            ContentAddition.AddNetworkSoundEventDef(networkSounds);
            return networkSounds;
        }

        /// <summary>
        /// identifier is the unlockable's name (what an achievement's RegisterAchievement names as
        /// its reward); nameToken and icon are shown where it is locked.
        /// </summary>
        public static UnlockableDef CreateAndAddUnlockableDef(string identifier, string nameToken, Sprite achievementIcon)
        {
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            unlockableDef.cachedName = identifier;
            unlockableDef.nameToken = nameToken;
            unlockableDef.achievementIcon = achievementIcon;

            ContentAddition.AddUnlockableDef(unlockableDef);
            return unlockableDef;
        }
    }
}
