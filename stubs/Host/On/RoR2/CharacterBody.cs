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
            orig_RecalculateStats call = game;
            if (RecalculateStats != null)
                foreach (hook_RecalculateStats hook in RecalculateStats.GetInvocationList())
                {
                    orig_RecalculateStats inner = call;
                    call = s => hook(inner, s);
                }
            call(self);
        }

        internal static void CallOnBuffFirstStackGained(global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef, orig_OnBuffFirstStackGained game)
        {
            orig_OnBuffFirstStackGained call = game;
            if (OnBuffFirstStackGained != null)
                foreach (hook_OnBuffFirstStackGained hook in OnBuffFirstStackGained.GetInvocationList())
                {
                    orig_OnBuffFirstStackGained inner = call;
                    call = (s, b) => hook(inner, s, b);
                }
            call(self, buffDef);
        }
    }
}
