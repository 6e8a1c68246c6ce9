// Stand-in for the game (Risk of Rain 2): not the real code. A named group of hit boxes on a model, which an
// OverlapAttack sweeps.

namespace RoR2
{
    public class HitBoxGroup : MonoBehaviour
    {
        public string groupName;
        public HitBox[] hitBoxes;
    }
}
