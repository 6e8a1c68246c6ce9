// Stand-in for the game (Risk of Rain 2): not the real code. Holds an effect's pooling and priority settings.

namespace RoR2
{
    public class VFXAttributes : MonoBehaviour
    {
        public bool DoNotPool;
        public VFXPriority vfxPriority;

        public enum VFXPriority
        {
            Always,
        }
    }
}
