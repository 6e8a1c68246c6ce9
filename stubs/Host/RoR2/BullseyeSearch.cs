// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls. Finds
// targets: the bullseye hurt boxes of live bodies on the teams of `teamMaskFilter`, inside the distance and angle
// limits around `searchDirection` from `searchOrigin`, sorted as `sortMode` says.

namespace RoR2
{
    public class BullseyeSearch
    {
        public TeamMask teamMaskFilter;
        public Vector3 searchOrigin;
        public Vector3 searchDirection;
        public float maxDistanceFilter = float.PositiveInfinity;
        /// <summary>Half-angle of the search cone in degrees; 180 searches all around.</summary>
        public float maxAngleFilter = 180f;
        /// <summary>Only targets with no world geometry between them and the origin.</summary>
        public bool filterByLoS;
        /// <summary>Only the best hurt box of each HealthComponent.</summary>
        public bool filterByDistinctEntity;
        public SortMode sortMode = SortMode.Distance;

        public enum SortMode
        {
            Distance,
            Angle,
        }

        private struct Candidate
        {
            public HurtBox hurtBox;
            public float distance;
            public float angle;
        }

        private List<Candidate> candidates = new List<Candidate>();

        public BullseyeSearch() { }

        public void RefreshCandidates()
        {
            candidates = new List<Candidate>();
            Vector3 direction = searchDirection.sqrMagnitude > 0f ? searchDirection.normalized : Vector3.forward;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList.ToList())
            {
                if (!body || !body.healthComponent || !body.healthComponent.alive || !body.teamComponent)
                {
                    continue;
                }
                if (!teamMaskFilter.HasTeam(body.teamComponent.teamIndex))
                {
                    continue;
                }
                foreach (HurtBox hurtBox in body.GetComponentsInChildren<HurtBox>())
                {
                    if (!hurtBox.isBullseye || !hurtBox.enabled)
                    {
                        continue;
                    }
                    Vector3 to = hurtBox.transform.position - searchOrigin;
                    float distance = to.magnitude;
                    if (distance > maxDistanceFilter)
                    {
                        continue;
                    }
                    float angle = distance > 0f ? Vector3.Angle(direction, to) : 0f;
                    if (angle > maxAngleFilter)
                    {
                        continue;
                    }
                    if (filterByLoS && Physics.Linecast(searchOrigin, hurtBox.transform.position, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                    {
                        continue;
                    }
                    candidates.Add(new Candidate { hurtBox = hurtBox, distance = distance, angle = angle });
                }
            }
            candidates = sortMode == SortMode.Angle
                ? candidates.OrderBy(candidate => candidate.angle).ToList()
                : candidates.OrderBy(candidate => candidate.distance).ToList();
            if (filterByDistinctEntity)
            {
                HashSet<HealthComponent> seen = new HashSet<HealthComponent>();
                candidates = candidates.Where(candidate => seen.Add(candidate.hurtBox.healthComponent)).ToList();
            }
        }

        /// <summary>Drops the candidates that belong to this object (its hurt boxes, or those of its HealthComponent).</summary>
        public void FilterOutGameObject(GameObject gameObject)
        {
            candidates.RemoveAll(candidate => candidate.hurtBox.healthComponent && candidate.hurtBox.healthComponent.gameObject == gameObject);
        }

        public IEnumerable<HurtBox> GetResults()
        {
            return candidates.Select(candidate => candidate.hurtBox);
        }
    }
}
