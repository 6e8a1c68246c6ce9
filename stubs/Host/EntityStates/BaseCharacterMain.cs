// Stand-in for the game (Risk of Rain 2): not the real code. What a body's main state reads from its input
// each frame.

namespace EntityStates
{
    public class BaseCharacterMain : BaseState
    {
        public Vector3 moveVector;
        public Vector3 aimDirection;
        public bool jumpInputReceived;
        public bool sprintInputReceived;

        public Animator modelAnimator { get; private set; }

        // The body's velocity as seen from its moves, for peers that don't simulate it.
        public Vector3 estimatedVelocity { get; private set; }

        Vector3 lastPosition;

        public override void OnEnter()
        {
            base.OnEnter();
            modelAnimator = GetModelAnimator();
            lastPosition = transform.position;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            Vector3 position = transform.position;
            estimatedVelocity = (position - lastPosition) / Time.fixedDeltaTime;
            lastPosition = position;
        }
    }
}
