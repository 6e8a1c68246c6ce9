// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public static class StrengthenBurnUtils
    {
        // The item that strengthens burns isn't in this game, so a burn is never upgraded.
        public static void CheckDotForUpgrade(Inventory inventory, ref InflictDotInfo dotInfo)
        {
        }
    }
}
