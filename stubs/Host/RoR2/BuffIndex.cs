// Stand-in for the game (Risk of Rain 2): not the real code.

namespace RoR2
{
    public enum BuffIndex
    {
        None = -1,
    }
}
