// Stand-in for the R2API modding library: not the real code; it holds only the members this plug-in calls.

namespace R2API
{
    public static class DeployableAPI
    {
        public delegate int GetDeployableSameSlotLimit(CharacterMaster self, int deployableCountMultiplier);
        public static DeployableSlot RegisterDeployableSlot(GetDeployableSameSlotLimit getDeployableSameSlotLimit) { return default; }
    }
}
