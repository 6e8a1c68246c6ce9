// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // An item's place in the ItemCatalog; None until the catalog is built.
    public enum ItemIndex
    {
        None = -1,
    }
}
