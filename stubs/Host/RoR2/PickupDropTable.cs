// Stand-in for the game (Risk of Rain 2): not the real code. The base of drop tables.

namespace RoR2
{
    public class PickupDropTable : ScriptableObject
    {
        /// <summary>One pickup rolled from the table, or null when it has none.</summary>
        internal virtual ItemDef GenerateDrop() => null;
    }
}
