// Replacement of the KizunaMod framework, written from its callers in this plug-in: the item tier of
// the bond items (Ichiraku's), which the rival's drop tables hand out. Nothing here asks an item's
// tier, so none is kept.

namespace KizunaMod.Ichiraku
{
    public static class KizunaTier
    {
        /// <summary>The item is of the Kizuna tier.</summary>
        public static void Assign(ItemDef item)
        {
        }
    }
}
