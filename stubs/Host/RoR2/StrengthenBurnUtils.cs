// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public static class StrengthenBurnUtils
    {
        public static void CheckDotForUpgrade(Inventory p0, ref InflictDotInfo p1) { }
    }
}
