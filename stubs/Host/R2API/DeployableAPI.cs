// Stand-in for the R2API modding library: not the real code; it holds only the members this plug-in calls.

namespace R2API
{
    // Deployable slots of the mods' own. CharacterMaster asks a slot's delegate for its limit.
    public static class DeployableAPI
    {
        public delegate int GetDeployableSameSlotLimit(CharacterMaster self, int deployableCountMultiplier);

        private static readonly List<GetDeployableSameSlotLimit> limits = new List<GetDeployableSameSlotLimit>();

        public static DeployableSlot RegisterDeployableSlot(GetDeployableSameSlotLimit getDeployableSameSlotLimit)
        {
            limits.Add(getDeployableSameSlotLimit);
            return (DeployableSlot)(limits.Count - 1);
        }

        internal static int GetLimit(DeployableSlot slot, CharacterMaster master)
        {
            int i = (int)slot;
            return i >= 0 && i < limits.Count ? limits[i](master, 1) : 0;
        }
    }
}
