// Stand-in for the game's hook assembly (MMHOOK): not the real code; the one chain its hook events share.

namespace On
{
    internal static class HookChain
    {
        // Wraps the game's own method in each hook of the event in turn: the last hook added is the outermost,
        // and the innermost orig is the game's own method.
        internal static TOrig Wrap<TOrig, THook>(TOrig game, THook hooks, Func<THook, TOrig, TOrig> wrap) where THook : Delegate
        {
            TOrig call = game;
            if (hooks != null)
                foreach (THook hook in hooks.GetInvocationList())
                    call = wrap(hook, call);
            return call;
        }
    }
}
