// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A body's team. Team components are listed per team while they are enabled in the scene.
    public class TeamComponent : NetworkBehaviour
    {
        private static readonly List<TeamComponent>[] members = Enumerable.Range(0, (int)TeamIndex.Count).Select(i => new List<TeamComponent>()).ToArray();

        private TeamIndex _teamIndex = TeamIndex.None;

        public TeamIndex teamIndex
        {
            get => _teamIndex;
            set
            {
                if (_teamIndex == value)
                    return;
                Unlist();
                _teamIndex = value;
                if (enabled && gameObject.activeInHierarchy)
                    List();
            }
        }

        public CharacterBody body => GetComponent<CharacterBody>();

        public static ReadOnlyCollection<TeamComponent> GetTeamMembers(TeamIndex team)
        {
            return team >= 0 && team < TeamIndex.Count ? members[(int)team].AsReadOnly() : new List<TeamComponent>().AsReadOnly();
        }

        private void OnEnable()
        {
            List();
        }

        private void OnDisable()
        {
            Unlist();
        }

        private void List()
        {
            if (_teamIndex >= 0 && _teamIndex < TeamIndex.Count && !members[(int)_teamIndex].Contains(this))
                members[(int)_teamIndex].Add(this);
        }

        private void Unlist()
        {
            if (_teamIndex >= 0 && _teamIndex < TeamIndex.Count)
                members[(int)_teamIndex].Remove(this);
        }
    }
}
