// Stand-in for the game (Risk of Rain 2): not the real code. The damage a projectile deals, set when it is fired.

namespace RoR2.Projectile
{
    public class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
    }
}
