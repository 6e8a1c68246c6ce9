// Stand-in for the game (Risk of Rain 2, KinematicCharacterController): not the real code. A body's capsule
// and its position; CharacterMotor does the moving.

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        CapsuleCollider capsule;

        // Time left during which the body may not stand on ground.
        internal float mustUngroundTime;

        // The body's capsule collider, found on the object when not given.
        public CapsuleCollider Capsule
        {
            get
            {
                if (!capsule)
                {
                    capsule = GetComponent<CapsuleCollider>();
                }
                return capsule;
            }
            set => capsule = value;
        }

        public float CurrentCapsuleRadius => Capsule ? Capsule.radius : 0.5f;
        public float CurrentCapsuleHeight => Capsule ? Capsule.height : 2f;
        public float CurrentCapsuleYOffset => Capsule ? Capsule.center.y : 0f;

        public Vector3 TransientPosition => transform.position;

        public void SetCapsuleDimensions(float radius, float height, float yOffset)
        {
            if (!Capsule)
            {
                return;
            }
            Capsule.radius = radius;
            Capsule.height = height;
            Capsule.center = new Vector3(0f, yOffset, 0f);
        }

        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            transform.position = position;
        }

        public void ForceUnground(float time = 0.1f)
        {
            mustUngroundTime = Mathf.Max(mustUngroundTime, time);
        }
    }
}
