// Stand-in for the game's hook assembly (MMHOOK): not the real code; it holds only the hooks this plug-in uses.
// The event runs around the game stand-in's HUD.Awake: the last hook added is the outermost.

namespace On.RoR2.UI
{
    public static class HUD
    {
        public delegate void orig_Awake(global::RoR2.UI.HUD self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.UI.HUD self);

        public static event hook_Awake Awake;

        internal static void CallAwake(global::RoR2.UI.HUD self, orig_Awake game)
        {
            HookChain.Wrap(game, Awake, (hook, inner) => s => hook(inner, s))(self);
        }
    }
}
