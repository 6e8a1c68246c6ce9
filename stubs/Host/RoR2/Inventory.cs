// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class Inventory : NetworkBehaviour
    {
        public object GetItemCountEffective(ItemDef p0) { return default; }
        public static Func<ItemIndex, bool> defaultItemCopyFilterDelegate;
    }
}
