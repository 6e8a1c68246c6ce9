// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Which procs a hit already chained through. No proc here chains, so it stays empty (and equal to default).
    public struct ProcChainMask
    {
    }
}
