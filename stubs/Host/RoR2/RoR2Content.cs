// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The game's own buffs and items that the plug-in names. BuffCatalog and ItemCatalog put them first.
    public class RoR2Content
    {
        public static class Buffs
        {
            // Either of these turns every hit away (HealthComponent).
            public static BuffDef HiddenInvincibility = Make("bdHiddenInvincibility");
            public static BuffDef Immune = Make("bdImmune");
            // 60% slower (CharacterBody.RecalculateStats).
            public static BuffDef Slow60 = Make("bdSlow60");
            // Rooted: no movement at all (CharacterBody.RecalculateStats).
            public static BuffDef Entangle = Make("bdEntangle", true);

            internal static BuffDef[] all => new[] { HiddenInvincibility, Immune, Slow60, Entangle };
        }

        public static class Items
        {
            public static ItemDef ExtraLife = MakeItem("ExtraLife");
            public static ItemDef BeetleGland = MakeItem("BeetleGland");
            public static ItemDef RoboBallBuddy = MakeItem("RoboBallBuddy");

            internal static ItemDef[] all => new[] { ExtraLife, BeetleGland, RoboBallBuddy };
        }

        internal static BuffDef Make(string name, bool isDebuff = false)
        {
            BuffDef def = ScriptableObject.CreateInstance<BuffDef>();
            def.name = name;
            def.isDebuff = isDebuff;
            return def;
        }

        internal static ItemDef MakeItem(string name)
        {
            ItemDef def = ScriptableObject.CreateInstance<ItemDef>();
            def.name = name;
            def.nameToken = "ITEM_" + name.ToUpperInvariant() + "_NAME";
            def.canRemove = true;
            return def;
        }
    }
}
