// Stand-in for the R2API modding library: not the real code. Hands a plug-in's [ConCommand] methods to the
// game's console.

using System.Reflection;
using System.Runtime.CompilerServices;

namespace R2API.Utils
{
    public static class CommandHelper
    {
        /// <summary>The assemblies whose [ConCommand] static methods the console takes when the game loads.</summary>
        internal static readonly List<Assembly> assemblies = new List<Assembly>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddToConsoleWhenReady()
        {
            Assembly caller = Assembly.GetCallingAssembly();
            if (!assemblies.Contains(caller))
                assemblies.Add(caller);
        }
    }
}
