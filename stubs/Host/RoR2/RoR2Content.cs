// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class RoR2Content
    {
        public static class Buffs
        {
            public static BuffDef HiddenInvincibility;
            public static BuffDef Slow60;
            public static BuffDef Entangle;
            public static BuffDef Immune;
        }
        public static class Items
        {
            public static ItemDef ExtraLife;
            public static ItemDef BeetleGland;
            public static ItemDef RoboBallBuddy;
        }
    }
}
