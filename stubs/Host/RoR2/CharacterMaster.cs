// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class CharacterMaster : NetworkBehaviour
    {
        public GameObject bodyPrefab;
        public MinionOwnership minionOwnership { get; set; }
        public CharacterBody GetBody() { return default; }
        public void TrueKill() { }
        public static IReadOnlyList<CharacterMaster> readOnlyInstancesList { get; set; }
        public void RemoveDeployable(Deployable p0) { }
        public PlayerCharacterMasterController playerCharacterMasterController { get; set; }
        public int GetDeployableCount(DeployableSlot p0) { return default; }
        public TeamIndex teamIndex { get; set; }
        public void AddDeployable(Deployable p0, DeployableSlot p1) { }
        public bool destroyOnBodyDeath;
    }
}
