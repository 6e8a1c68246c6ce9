// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Friendly fire is off: a hit lands on another team only (or from no team at all).
    public class FriendlyFireManager
    {
        public static bool ShouldDirectHitProceed(HealthComponent victim, TeamIndex attackerTeam)
        {
            CharacterBody body = victim ? victim.body : null;
            TeamIndex victimTeam = body && body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
            return attackerTeam == TeamIndex.None || victimTeam != attackerTeam;
        }

        public static bool ShouldSplashHitProceed(HealthComponent victim, TeamIndex attackerTeam)
        {
            return ShouldDirectHitProceed(victim, attackerTeam);
        }
    }
}
