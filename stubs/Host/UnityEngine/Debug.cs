// Stand-in for the Unity engine: the log, which goes to the record (kind "log").

using StandIn;

namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message)
        {
            Record.Add("log", message?.ToString() ?? "Null");
        }
    }
}
