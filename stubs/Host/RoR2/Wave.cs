// Stand-in for the game (Risk of Rain 2): not the real code. The shape of a camera shake.

namespace RoR2
{
    public struct Wave
    {
        public float amplitude;
        public float frequency;
        public float cycleOffset;
    }
}
