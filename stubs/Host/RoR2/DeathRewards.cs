// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // What a body is worth when it dies: its gold and experience for its killers and, for a boss, one pickup rolled
    // from its drop table. There is no money, level-up or pickup droplet here, so the rewards are recorded.
    public class DeathRewards : MonoBehaviour
    {
        public uint goldReward;
        public uint expReward;
        public PickupDropTable bossDropTable;

        // Called by HealthComponent on the server when the body dies.
        internal void OnKilledServer(DamageReport report)
        {
            string text = string.Format("{0}: {1} gold and {2} experience", gameObject.name, goldReward, expReward);
            ItemDef drop = bossDropTable ? bossDropTable.GenerateDrop() : null;
            if (drop)
                text += ", drops " + Language.GetString(drop.nameToken);
            StandIn.Record.Add("reward", text);
        }
    }
}
