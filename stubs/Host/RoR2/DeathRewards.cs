// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // What a body is worth when it dies: a holder (no gold, experience or drops are handed out here).
    public class DeathRewards : MonoBehaviour
    {
        public uint goldReward;
        public uint expReward;
        public PickupDropTable bossDropTable;
    }
}
