// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Where a body can be hit: a collider on the entityPrecise layer (20) with this beside it.
    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public HurtBoxGroup hurtBoxGroup;
        public short indexInGroup = -1;
        // Targets of searches (BullseyeSearch) and of sniper aim.
        public bool isBullseye;
        public bool isSniperTarget;
        public DamageModifier damageModifier;

        public enum DamageModifier
        {
            Normal,
        }

        public Collider collider => GetComponent<Collider>();

        public TeamIndex teamIndex
        {
            get
            {
                CharacterBody body = healthComponent ? healthComponent.body : null;
                return body && body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
            }
        }
    }
}
