// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class ExplicitPickupDropTable : PickupDropTable
    {
        public HideFlags hideFlags;
        public bool canDropBeReplaced;
        public PickupDefEntry[] pickupEntries;
        public class PickupDefEntry
        {
            public PickupDefEntry() { }
            public ItemDef pickupDef;
            public float pickupWeight;
        }
    }
}
