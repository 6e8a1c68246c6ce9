// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public void ForceUnground(float p0) { }
        public Vector3 TransientPosition { get; set; }
        public void SetPosition(Vector3 p0) { }
        public void ForceUnground() { }
        public void SetPosition(Vector3 p0, bool p1) { }
        public CapsuleCollider Capsule;
        public void SetCapsuleDimensions(float p0, float p1, float p2) { }
        public float CurrentCapsuleRadius;
        public float CurrentCapsuleHeight;
        public float CurrentCapsuleYOffset;
    }
}
