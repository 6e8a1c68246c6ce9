// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The colour of a damage number: nothing is drawn here.
    public enum DamageColorIndex
    {
        Default,
        Bleed,
        Item,
        DeathMark,
        WeakPoint,
        Heal,
    }
}
