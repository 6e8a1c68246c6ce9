// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class BullseyeSearch
    {
        public BullseyeSearch() { }
        public TeamMask teamMaskFilter;
        public bool filterByLoS;
        public Vector3 searchOrigin;
        public Vector3 searchDirection;
        public SortMode sortMode;
        public float maxDistanceFilter;
        public float maxAngleFilter;
        public void RefreshCandidates() { }
        public void FilterOutGameObject(GameObject p0) { }
        public IEnumerable<HurtBox> GetResults() { return default; }
        public bool filterByDistinctEntity;
        public enum SortMode
        {
            Angle,
            Distance,
        }
    }
}
