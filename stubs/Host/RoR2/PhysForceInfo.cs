// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public struct PhysForceInfo
    {
        public static PhysForceInfo Create() { return default; }
        public Vector3 force;
        public bool massIsOne { get; set; }
        public bool doNotExceed;
    }
}
