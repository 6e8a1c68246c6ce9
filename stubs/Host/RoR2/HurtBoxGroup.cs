// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // The hurt boxes of a model, and the one that stands for the whole body.
    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox mainHurtBox;
        public HurtBox[] hurtBoxes;
    }
}
