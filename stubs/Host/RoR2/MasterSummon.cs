// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Summons a master at a place: of the summoner's team (or the override), owned by the summoner's master,
    // with a copy of the given inventory; then its body is spawned, in the skin the summoner's skin names for it.
    public class MasterSummon
    {
        public GameObject masterPrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject summonerBodyObject;
        public TeamIndex? teamIndexOverride;
        public bool ignoreTeamMemberLimit;
        public bool? useAmbientLevel;
        public Inventory inventoryToCopy;
        public Func<ItemIndex, bool> inventoryItemCopyFilter;
        // Runs on the new master before its body spawns.
        public Action<CharacterMaster> preSpawnSetupCallback;

        public CharacterMaster Perform()
        {
            if (!masterPrefab || !masterPrefab.GetComponent<CharacterMaster>())
                return null;
            GameObject masterObject = Object.Instantiate(masterPrefab, position, rotation);
            CharacterMaster master = masterObject.GetComponent<CharacterMaster>();

            CharacterBody summoner = summonerBodyObject ? summonerBodyObject.GetComponent<CharacterBody>() : null;
            if (teamIndexOverride.HasValue)
                master.teamIndex = teamIndexOverride.Value;
            else if (summoner && summoner.teamComponent)
                master.teamIndex = summoner.teamComponent.teamIndex;

            if (summoner && summoner.master)
            {
                MinionOwnership ownership = master.minionOwnership ? master.minionOwnership : masterObject.AddComponent<MinionOwnership>();
                ownership.ownerMaster = summoner.master;
            }

            if (inventoryToCopy)
            {
                Inventory inventory = master.inventory ? master.inventory : masterObject.AddComponent<Inventory>();
                inventory.CopyItemsFrom(inventoryToCopy, inventoryItemCopyFilter ?? Inventory.defaultItemCopyFilterDelegate);
            }

            preSpawnSetupCallback?.Invoke(master);
            CharacterBody body = master.SpawnBody(position, rotation);
            // The summoner's skin names the skin its minions of this body wear; a body it names none for keeps its own.
            ModelSkinController worn = ModelSkinController.Of(summoner), skins = ModelSkinController.Of(body);
            if (worn && worn.currentSkinIndex >= 0 && skins)
                foreach (SkinDefParams.MinionSkinReplacement replacement in worn.skins[worn.currentSkinIndex].skinDefParams?.minionSkinReplacements ?? Array.Empty<SkinDefParams.MinionSkinReplacement>())
                {
                    int index = Array.IndexOf(skins.skins, replacement.minionSkin);
                    if (replacement.minionBodyPrefab == master.bodyPrefab && index >= 0)
                        body.skinIndex = index;
                }
            return master;
        }
    }
}
