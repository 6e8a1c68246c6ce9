// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A buff's place in the BuffCatalog; None until the catalog is built.
    public enum BuffIndex
    {
        None = -1,
    }
}
