// Stand-in for the R2API modding library: not the real code. Hands a plug-in's [ConCommand] methods to the
// game's console.

namespace R2API.Utils
{
    public static class CommandHelper
    {
        public static void AddToConsoleWhenReady() { }
    }
}
