// Stand-in for the game (Risk of Rain 2): not the real code. The base of drop tables.

namespace RoR2
{
    public class PickupDropTable : ScriptableObject
    {
    }
}
