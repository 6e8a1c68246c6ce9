// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public enum HullClassification
    {
        Human,
        Golem,
    }
}
