// Stand-in for the BepInEx mod loader: not the real code. A named log: each line goes to the record, kind "log".

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public void LogInfo(object data) { Write("Info", data); }
        public void LogWarning(object data) { Write("Warning", data); }
        public void LogError(object data) { Write("Error", data); }

        private void Write(string level, object data)
        {
            StandIn.Record.Add("log", "[" + level + ":" + SourceName + "] " + data);
        }
    }
}
