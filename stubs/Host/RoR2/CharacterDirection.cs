// Stand-in for the game (Risk of Rain 2): not the real code. Turns a body's model base (targetTransform, or
// the body itself without one) toward the way it wants to face (moveVector) at its turn speed, and keeps it
// facing its aim for a while when a state asks.

namespace RoR2
{
    public class CharacterDirection : NetworkBehaviour
    {
        public Transform targetTransform;
        public Vector3 moveVector;
        public float turnSpeed = 720f;

        float yaw;
        float aimTime;

        // The way the body faces, flat; setting it turns the body at once.
        public Vector3 forward
        {
            get => Quaternion.Euler(0f, yaw, 0f) * Vector3.forward;
            set
            {
                value.y = 0f;
                if (value.sqrMagnitude < 1e-6f)
                {
                    return;
                }
                yaw = Mathf.Atan2(value.x, value.z) * Mathf.Rad2Deg;
                Apply();
            }
        }

        Transform turned => targetTransform ? targetTransform : transform;

        void Awake()
        {
            forward = turned.forward;
        }

        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            if (aimTime > 0f)
            {
                aimTime -= dt;
                CharacterBody body = GetComponent<CharacterBody>();
                if (body)
                {
                    body.shouldAim = aimTime > 0f;
                }
            }
            Vector3 want = moveVector;
            want.y = 0f;
            if (want.sqrMagnitude > 1e-4f)
            {
                float wantedYaw = Mathf.Atan2(want.x, want.z) * Mathf.Rad2Deg;
                yaw = Mathf.MoveTowardsAngle(yaw, wantedYaw, turnSpeed * dt);
                Apply();
            }
        }

        void Apply()
        {
            turned.rotation = Quaternion.Euler(0f, yaw, 0f);
        }

        // The body faces its aim for this long (BaseState.StartAimMode); snapping turns it now.
        internal void AimFor(float duration, bool snap)
        {
            aimTime = Mathf.Max(aimTime, duration);
            CharacterBody body = GetComponent<CharacterBody>();
            if (body)
            {
                body.shouldAim = true;
            }
            InputBankTest bank = GetComponent<InputBankTest>();
            if (bank)
            {
                Vector3 aim = bank.aimDirection;
                aim.y = 0f;
                moveVector = aim;
                if (snap)
                {
                    forward = aim;
                }
            }
        }
    }
}
