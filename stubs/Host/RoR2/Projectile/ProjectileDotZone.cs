// Stand-in for the game (Risk of Rain 2): not the real code. A lingering zone (a projectile left lying) that hurts the
// enemies inside it. Only named: the plug-in removes it from the game's prefabs, and the host's prefabs carry none.

namespace RoR2.Projectile
{
    public class ProjectileDotZone : MonoBehaviour
    {
    }
}
