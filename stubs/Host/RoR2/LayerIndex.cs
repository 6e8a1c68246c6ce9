// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public struct LayerIndex
    {
        public LayerMask mask;
        public static LayerIndex world;
        public static LayerIndex entityPrecise;
        public int intVal;
        public static LayerIndex ragdoll;
    }
}
