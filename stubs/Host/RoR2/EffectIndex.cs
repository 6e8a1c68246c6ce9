// Stand-in for the game (Risk of Rain 2): not the real code. An effect's place in the EffectCatalog.

namespace RoR2
{
    public enum EffectIndex
    {
        Invalid = -1,
    }
}
