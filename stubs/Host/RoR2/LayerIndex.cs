// Stand-in for the game (Risk of Rain 2): not the real code. The game's physics layers, by index and as a mask.

namespace RoR2
{
    public struct LayerIndex
    {
        public int intVal;

        public LayerMask mask => 1 << intVal;

        public static LayerIndex world = new LayerIndex { intVal = 11 };
        public static LayerIndex ragdoll = new LayerIndex { intVal = 18 };
        public static LayerIndex entityPrecise = new LayerIndex { intVal = 20 };
    }
}
