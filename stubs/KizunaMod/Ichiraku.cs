// Replacement of the KizunaMod framework, written from its callers in this plug-in: the item tier of
// the bond items (Ichiraku's), which the rival's drop tables hand out. The tier is kept here.

namespace KizunaMod.Ichiraku
{
    public static class KizunaTier
    {
        private static readonly HashSet<ItemDef> items = new HashSet<ItemDef>();

        /// <summary>The item is of the Kizuna tier.</summary>
        public static void Assign(ItemDef item)
        {
            if (item) items.Add(item);
        }

        public static bool Has(ItemDef item)
        {
            return item && items.Contains(item);
        }
    }
}
