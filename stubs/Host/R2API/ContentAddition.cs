// Stand-in for the R2API modding library: not the real code. Hands a plug-in's content to the game: it is kept
// here until the game builds its catalogs from it (StandIn.Game.LoadContent).

namespace R2API
{
    /// <summary>
    /// Keeps each added prefab, def or entity state type once in its own list, for the game to read
    /// later; a null or repeated item is refused and gives false (or wasAdded false), and
    /// AddEntityState wraps the given type either way.
    /// </summary>
    public static class ContentAddition
    {
        internal static readonly List<GameObject> bodies = new List<GameObject>();
        internal static readonly List<GameObject> masters = new List<GameObject>();
        internal static readonly List<GameObject> projectiles = new List<GameObject>();
        internal static readonly List<GameObject> effects = new List<GameObject>();
        internal static readonly List<SkillDef> skillDefs = new List<SkillDef>();
        internal static readonly List<SkillFamily> skillFamilies = new List<SkillFamily>();
        internal static readonly List<Type> entityStates = new List<Type>();
        internal static readonly List<BuffDef> buffDefs = new List<BuffDef>();
        internal static readonly List<ItemDef> itemDefs = new List<ItemDef>();
        internal static readonly List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
        internal static readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        internal static readonly List<NetworkSoundEventDef> networkSoundEventDefs = new List<NetworkSoundEventDef>();

        public static bool AddBody(GameObject bodyPrefab) { return Keep(bodies, bodyPrefab); }
        public static bool AddMaster(GameObject masterPrefab) { return Keep(masters, masterPrefab); }
        public static bool AddProjectile(GameObject projectilePrefab) { return Keep(projectiles, projectilePrefab); }
        public static bool AddEffect(GameObject effectPrefab) { return Keep(effects, effectPrefab); }
        public static bool AddSkillDef(SkillDef skillDef) { return Keep(skillDefs, skillDef); }
        public static bool AddSkillFamily(SkillFamily skillFamily) { return Keep(skillFamilies, skillFamily); }

        public static SerializableEntityStateType AddEntityState(Type entityStateType, out bool wasAdded)
        {
            wasAdded = entityStateType != null && !entityStates.Contains(entityStateType);
            if (wasAdded)
                entityStates.Add(entityStateType);
            return new SerializableEntityStateType(entityStateType);
        }

        public static bool AddBuffDef(BuffDef buffDef) { return Keep(buffDefs, buffDef); }
        public static bool AddItemDef(ItemDef itemDef) { return Keep(itemDefs, itemDef); }
        public static bool AddUnlockableDef(UnlockableDef unlockableDef) { return Keep(unlockableDefs, unlockableDef); }
        public static bool AddSurvivorDef(SurvivorDef survivorDef) { return Keep(survivorDefs, survivorDef); }
        public static bool AddNetworkSoundEventDef(NetworkSoundEventDef networkSoundEventDef) { return Keep(networkSoundEventDefs, networkSoundEventDef); }

        // Added once: a null or a second add of the same thing is refused.
        private static bool Keep<T>(List<T> list, T item) where T : Object
        {
            if (!item || list.Contains(item))
                return false;
            list.Add(item);
            return true;
        }
    }
}
