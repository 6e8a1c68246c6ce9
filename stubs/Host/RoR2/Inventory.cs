// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A master's items: a count per item. A change is told to the master's body.
    public class Inventory : NetworkBehaviour
    {
        // Every item may be copied to a minion.
        public static Func<ItemIndex, bool> defaultItemCopyFilterDelegate = itemIndex => itemIndex != ItemIndex.None;

        // Made in Awake, so a copy never shares it with its original.
        private int[] itemStacks;

        private void Awake()
        {
            itemStacks = new int[ItemCatalog.itemCount];
        }

        public void GiveItem(ItemIndex itemIndex, int count = 1)
        {
            if (count > 0)
                SetCount(itemIndex, GetItemCount(itemIndex) + count);
        }

        public void GiveItem(ItemDef itemDef, int count = 1)
        {
            if (itemDef)
                GiveItem(itemDef.itemIndex, count);
        }

        public void RemoveItem(ItemIndex itemIndex, int count = 1)
        {
            if (count > 0)
                SetCount(itemIndex, Mathf.Max(0, GetItemCount(itemIndex) - count));
        }

        public void RemoveItem(ItemDef itemDef, int count = 1)
        {
            if (itemDef)
                RemoveItem(itemDef.itemIndex, count);
        }

        public int GetItemCount(ItemIndex itemIndex)
        {
            int i = (int)itemIndex;
            return itemStacks != null && i >= 0 && i < itemStacks.Length ? itemStacks[i] : 0;
        }

        public int GetItemCount(ItemDef itemDef)
        {
            return itemDef ? GetItemCount(itemDef.itemIndex) : 0;
        }

        // There are no temporary or borrowed items here, so the effective count is the count.
        public int GetItemCountEffective(ItemDef itemDef)
        {
            return GetItemCount(itemDef);
        }

        // The other's counts replace this one's, for the items the filter lets through.
        public void CopyItemsFrom(Inventory other, Func<ItemIndex, bool> filter)
        {
            if (!other || itemStacks == null)
                return;
            if (itemStacks.Length < ItemCatalog.itemCount)
                Array.Resize(ref itemStacks, ItemCatalog.itemCount);
            for (int i = 0; i < itemStacks.Length; i++)
            {
                if (filter == null || filter((ItemIndex)i))
                    itemStacks[i] = other.GetItemCount((ItemIndex)i);
            }
            Changed();
        }

        private void SetCount(ItemIndex itemIndex, int count)
        {
            int i = (int)itemIndex;
            if (itemStacks == null || i < 0 || i >= ItemCatalog.itemCount)
                return;
            if (i >= itemStacks.Length)
                Array.Resize(ref itemStacks, ItemCatalog.itemCount);
            if (itemStacks[i] == count)
                return;
            itemStacks[i] = count;
            Changed();
        }

        private void Changed()
        {
            CharacterMaster master = GetComponent<CharacterMaster>();
            CharacterBody body = master ? master.GetBody() : null;
            if (body)
                body.OnInventoryChanged();
        }
    }
}
