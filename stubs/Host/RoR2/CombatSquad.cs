// Stand-in for the game (Risk of Rain 2): not the real code. The masters that fight as one group.

namespace RoR2
{
    public class CombatSquad : NetworkBehaviour
    {
        private readonly List<CharacterMaster> members = new List<CharacterMaster>();

        public bool ContainsMember(CharacterMaster p0) { return p0 && members.Contains(p0); }

        public void AddMember(CharacterMaster memberMaster)
        {
            if (memberMaster && !members.Contains(memberMaster))
                members.Add(memberMaster);
        }
    }
}
