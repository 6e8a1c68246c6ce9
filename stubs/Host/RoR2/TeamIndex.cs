// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The plug-in walks the teams from Neutral up to Count.
    public enum TeamIndex
    {
        None = -1,
        Neutral = 0,
        Player,
        Monster,
        Count,
    }
}
