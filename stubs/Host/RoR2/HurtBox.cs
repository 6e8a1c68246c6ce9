// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public HurtBoxGroup hurtBoxGroup;
        public bool isBullseye;
        public bool isSniperTarget;
        public DamageModifier damageModifier;
        public short indexInGroup;
        public TeamIndex teamIndex { get; set; }
        public Collider collider { get; set; }
        public enum DamageModifier
        {
            Normal,
        }
    }
}
