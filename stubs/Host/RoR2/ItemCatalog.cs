// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Every item of the game: its own first, then the content's, each given its index in that order.
    public static class ItemCatalog
    {
        private static ItemDef[] itemDefs = new ItemDef[0];

        public static int itemCount => itemDefs.Length;

        internal static void SetItemDefs(ItemDef[] defs)
        {
            itemDefs = RoR2Content.Items.all.Concat(DLC1Content.Items.all).Concat(defs.Where(def => def)).Distinct().ToArray();
            for (int i = 0; i < itemDefs.Length; i++)
                itemDefs[i].itemIndex = (ItemIndex)i;
        }

        public static ItemDef GetItemDef(ItemIndex itemIndex)
        {
            int i = (int)itemIndex;
            return i >= 0 && i < itemDefs.Length ? itemDefs[i] : null;
        }

        public static ItemIndex FindItemIndex(string name)
        {
            ItemDef def = itemDefs.FirstOrDefault(d => d.name == name);
            return def ? def.itemIndex : ItemIndex.None;
        }
    }
}
