// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A body's size class for navigation: a holder.
    public enum HullClassification
    {
        Human,
        Golem,
    }
}
