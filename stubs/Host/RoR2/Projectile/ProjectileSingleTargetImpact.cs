// Stand-in for the game (Risk of Rain 2): not the real code. A projectile that deals its damage to the first enemy it
// touches. Only named: the plug-in removes it from the game's prefabs, and the host's prefabs carry none.

namespace RoR2.Projectile
{
    public class ProjectileSingleTargetImpact : MonoBehaviour
    {
    }
}
