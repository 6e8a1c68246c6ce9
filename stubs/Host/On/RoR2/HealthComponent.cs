// Stand-in for the game's hook assembly (MMHOOK): not the real code; it holds only the hooks this plug-in uses.
// The event runs around the game stand-in's HealthComponent.TakeDamageProcess: the last hook added is the outermost.

namespace On.RoR2
{
    public static class HealthComponent
    {
        public delegate void orig_TakeDamageProcess(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public delegate void hook_TakeDamageProcess(orig_TakeDamageProcess orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        public static event hook_TakeDamageProcess TakeDamageProcess;

        internal static void CallTakeDamageProcess(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo, orig_TakeDamageProcess game)
        {
            HookChain.Wrap(game, TakeDamageProcess, (hook, inner) => (s, d) => hook(inner, s, d))(self, damageInfo);
        }
    }
}
