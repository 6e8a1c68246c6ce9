// The start: plays the mod loader and the game around the plug-in (filled by the example's issue).
using System;

namespace Example
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Console.WriteLine("example host: not written yet");
            return 0;
        }
    }
}
