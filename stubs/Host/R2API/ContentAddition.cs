// Stand-in for the R2API modding library: not the real code. Hands a plug-in's content to the game.

namespace R2API
{
    public static class ContentAddition
    {
        public static bool AddBody(GameObject bodyPrefab) { return default; }
        public static bool AddMaster(GameObject masterPrefab) { return default; }
        public static bool AddProjectile(GameObject projectilePrefab) { return default; }
        public static bool AddEffect(GameObject effectPrefab) { return default; }
        public static bool AddSkillDef(SkillDef skillDef) { return default; }
        public static bool AddSkillFamily(SkillFamily skillFamily) { return default; }
        public static SerializableEntityStateType AddEntityState(Type entityStateType, out bool wasAdded) { wasAdded = default; return default; }
        public static bool AddBuffDef(BuffDef buffDef) { return default; }
        public static bool AddItemDef(ItemDef itemDef) { return default; }
        public static bool AddUnlockableDef(UnlockableDef unlockableDef) { return default; }
        public static bool AddSurvivorDef(SurvivorDef survivorDef) { return default; }
        public static bool AddNetworkSoundEventDef(NetworkSoundEventDef networkSoundEventDef) { return default; }
    }
}
