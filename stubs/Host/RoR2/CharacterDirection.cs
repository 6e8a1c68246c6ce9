// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class CharacterDirection : NetworkBehaviour
    {
        public Transform targetTransform;
        public Vector3 forward { get; set; }
        public Vector3 moveVector;
        public float turnSpeed;
    }
}
