// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public struct ConCommandArgs
    {
        public int Count { get; set; }
        public string this[int i] { get { return default; } }
        public float GetArgFloat(int p0) { return default; }
    }
}
