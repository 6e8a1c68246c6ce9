// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace EntityStates
{
    public class BaseCharacterMain : BaseState
    {
        public Vector3 estimatedVelocity { get; set; }
        public bool sprintInputReceived;
        public bool jumpInputReceived;
        public Vector3 moveVector;
        public Animator modelAnimator { get; set; }
    }
}
