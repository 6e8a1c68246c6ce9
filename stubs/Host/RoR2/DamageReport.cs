// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class DamageReport
    {
        public CharacterBody attackerBody;
        public CharacterBody victimBody;
        public HealthComponent victim;
        public DamageInfo damageInfo;
        public float damageDealt;
        public CharacterMaster victimMaster;
        public TeamIndex victimTeamIndex;
        public TeamIndex attackerTeamIndex;
        public CharacterMaster attackerMaster;
        public DotController.DotIndex dotType;
        public GameObject attacker;
        public BodyIndex victimBodyIndex;
        public bool victimIsBoss;
    }
}
