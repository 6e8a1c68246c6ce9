// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class ExplicitPickupDropTable : PickupDropTable
    {
        public bool canDropBeReplaced;
        public PickupDefEntry[] pickupEntries;

        // An entry picked by its weight.
        internal override ItemDef GenerateDrop()
        {
            if (pickupEntries == null)
                return null;
            float roll = Random.value * pickupEntries.Sum(entry => Mathf.Max(0f, entry.pickupWeight));
            foreach (PickupDefEntry entry in pickupEntries)
            {
                roll -= Mathf.Max(0f, entry.pickupWeight);
                if (roll <= 0f && entry.pickupDef)
                    return entry.pickupDef;
            }
            return pickupEntries.LastOrDefault(entry => entry.pickupDef)?.pickupDef;
        }

        public class PickupDefEntry
        {
            public PickupDefEntry() { }
            public ItemDef pickupDef;
            public float pickupWeight;
        }
    }
}
