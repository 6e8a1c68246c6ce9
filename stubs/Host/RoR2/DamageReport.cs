// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // What a hit did, as HealthComponent reports it to the damage receivers and GlobalEventManager's events.
    public class DamageReport
    {
        public DamageInfo damageInfo;
        public HealthComponent victim;
        public CharacterBody victimBody;
        public CharacterMaster victimMaster;
        public BodyIndex victimBodyIndex = BodyIndex.None;
        public TeamIndex victimTeamIndex = TeamIndex.None;
        public bool victimIsBoss;
        public GameObject attacker;
        public CharacterBody attackerBody;
        public CharacterMaster attackerMaster;
        public TeamIndex attackerTeamIndex = TeamIndex.None;
        public float damageDealt;
        public DotController.DotIndex dotType = DotController.DotIndex.None;

        public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt)
        {
            this.damageInfo = damageInfo;
            this.victim = victim;
            this.damageDealt = damageDealt;
            dotType = damageInfo.dotIndex;
            victimBody = victim ? victim.body : null;
            if (victimBody)
            {
                victimMaster = victimBody.master;
                victimBodyIndex = victimBody.bodyIndex;
                victimTeamIndex = victimBody.teamComponent ? victimBody.teamComponent.teamIndex : TeamIndex.None;
                victimIsBoss = victimBody.isBoss;
            }
            attacker = damageInfo.attacker;
            attackerBody = attacker ? attacker.GetComponent<CharacterBody>() : null;
            if (attackerBody)
            {
                attackerMaster = attackerBody.master;
                attackerTeamIndex = attackerBody.teamComponent ? attackerBody.teamComponent.teamIndex : TeamIndex.None;
            }
        }
    }
}
