// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class CharacterMotor : BaseCharacterController
    {
        public Vector3 velocity;
        public Vector3 moveDirection;
        public KinematicCharacterMotor Motor;
        public bool isGrounded { get; set; }
        public Vector3 rootMotion;
        public CharacterGravityParameters gravityParameters { get; set; }
        public float mass;
        public Rigidbody[] ignoredRigidbodies;
        public float airControl;
        public void ApplyForceImpulse(ref PhysForceInfo p0) { }
        public float capsuleRadius;
    }
}
