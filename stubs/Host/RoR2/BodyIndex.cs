// Stand-in for the game (Risk of Rain 2): not the real code. A body's place in the BodyCatalog. None is the
// default value, so the catalog counts from 1.

namespace RoR2
{
    public enum BodyIndex
    {
        None,
    }
}
