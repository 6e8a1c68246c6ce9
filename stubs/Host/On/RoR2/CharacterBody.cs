// Stand-in for the game's hook assembly (MMHOOK): not the real code; it holds only the hooks this plug-in uses.
// Each event runs around the game stand-in's method: the last hook added is the outermost, and the innermost
// orig is the game's own method.

namespace On.RoR2
{
    public static class CharacterBody
    {
        public delegate void orig_RecalculateStats(global::RoR2.CharacterBody self);
        public delegate void hook_RecalculateStats(orig_RecalculateStats orig, global::RoR2.CharacterBody self);
        public delegate void orig_OnBuffFirstStackGained(global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef);
        public delegate void hook_OnBuffFirstStackGained(orig_OnBuffFirstStackGained orig, global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef);

        public static event hook_RecalculateStats RecalculateStats;
        public static event hook_OnBuffFirstStackGained OnBuffFirstStackGained;

        internal static void CallRecalculateStats(global::RoR2.CharacterBody self, orig_RecalculateStats game)
        {
            HookChain.Wrap(game, RecalculateStats, (hook, inner) => s => hook(inner, s))(self);
        }

        internal static void CallOnBuffFirstStackGained(global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef, orig_OnBuffFirstStackGained game)
        {
            HookChain.Wrap(game, OnBuffFirstStackGained, (hook, inner) => (s, b) => hook(inner, s, b))(self, buffDef);
        }
    }
}
