// Stand-in for the game (Risk of Rain 2): not the real code. The base of exploding projectiles.

namespace RoR2.Projectile
{
    public class ProjectileExplosion : MonoBehaviour
    {
    }
}
