// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The first expansion's items that the plug-in names. ItemCatalog puts them after RoR2Content's.
    public class DLC1Content
    {
        public static class Items
        {
            public static ItemDef ExtraLifeVoid = RoR2Content.MakeItem("ExtraLifeVoid");

            internal static ItemDef[] all => new[] { ExtraLifeVoid };
        }
    }
}
