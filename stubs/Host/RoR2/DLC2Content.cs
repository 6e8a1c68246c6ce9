// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The second expansion's buffs that the plug-in names. BuffCatalog puts them after RoR2Content's.
    public class DLC2Content
    {
        public static class Buffs
        {
            // No skill can be used while it lasts (read by the skills).
            public static BuffDef DisableAllSkills = RoR2Content.Make("bdDisableAllSkills", true);

            internal static BuffDef[] all => new[] { DisableAllSkills };
        }
    }
}
