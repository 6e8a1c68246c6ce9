// Stand-in for the game's hook assembly (MMHOOK): not the real code; it holds only the hooks this plug-in uses.
// The event runs around the game stand-in's SkinDef.Awake: the last hook added is the outermost.

namespace On.RoR2
{
    public static class SkinDef
    {
        public delegate void orig_Awake(global::RoR2.SkinDef self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.SkinDef self);

        public static event hook_Awake Awake;

        internal static void CallAwake(global::RoR2.SkinDef self, orig_Awake game)
        {
            HookChain.Wrap(game, Awake, (hook, inner) => s => hook(inner, s))(self);
        }
    }
}
