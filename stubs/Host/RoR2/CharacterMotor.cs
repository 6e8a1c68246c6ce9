// Stand-in for the game (Risk of Rain 2): not the real code. Moves a body each fixed frame: walking toward
// moveDirection at the body's speed (in the air only as far as air control allows), gravity, root motion,
// stopping at walls and at other bodies, and standing on the world's ground below the feet.

namespace RoR2
{
    public class CharacterMotor : BaseCharacterController
    {
        const float gravity = -30f;
        // A wall lower than this is stepped onto; the ground is looked for this far under the feet.
        const float stepHeight = 0.5f;
        const float groundSnap = 0.2f;

        public Vector3 velocity;
        public Vector3 moveDirection;
        // Extra movement for this frame only, set by states; used up by the next move.
        public Vector3 rootMotion;
        public KinematicCharacterMotor Motor;
        public CharacterGravityParameters gravityParameters { get; set; }
        public float mass = 100f;
        public float airControl = 0.25f;
        public bool disableAirControlUntilCollision;
        public Rigidbody[] ignoredRigidbodies;
        public int jumpCount;

        public bool isGrounded { get; private set; }

        public float capsuleRadius => Motor ? Motor.CurrentCapsuleRadius : 0.5f;

        bool useGravity => gravityParameters.channeledAntiGravityGranterCount <= 0;

        void Awake()
        {
            if (!Motor)
            {
                Motor = GetComponent<KinematicCharacterMotor>();
            }
            if (!Motor)
            {
                Motor = gameObject.AddComponent<KinematicCharacterMotor>();
            }
        }

        // A grounded body sticks to the ground under a push that would lift it slower than 6 m/s, unless it always applies.
        public void ApplyForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            Vector3 change = force / mass;
            if (isGrounded && !alwaysApply && change.y < 6f)
            {
                change.y = 0f;
            }
            velocity += change;
            if (disableAirControlUntilCollision)
            {
                this.disableAirControlUntilCollision = true;
            }
        }

        public void ApplyForceImpulse(ref PhysForceInfo forceInfo)
        {
            Vector3 change = forceInfo.massIsOne ? forceInfo.force : forceInfo.force / mass;
            if (forceInfo.doNotExceed)
            {
                // Only as much as brings the speed along the force up to the force's own size.
                float size = change.magnitude;
                if (size <= 0f)
                {
                    return;
                }
                Vector3 along = change / size;
                float already = Vector3.Dot(velocity, along);
                change = along * Mathf.Clamp(size - already, 0f, size);
            }
            velocity += change;
        }

        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            if (Motor.mustUngroundTime > 0f)
            {
                Motor.mustUngroundTime -= dt;
                isGrounded = false;
            }

            CharacterBody body = GetComponent<CharacterBody>();
            Vector3 wanted = moveDirection * (body ? body.moveSpeed : 0f);
            float acceleration = body ? body.acceleration : 80f;
            wanted.y = 0f;
            float control = isGrounded ? 1f : disableAirControlUntilCollision ? 0f : airControl;
            Vector3 flat = Vector3.MoveTowards(new Vector3(velocity.x, 0f, velocity.z), wanted, acceleration * control * dt);
            velocity.x = flat.x;
            velocity.z = flat.z;
            if (useGravity && !isGrounded)
            {
                velocity.y += gravity * dt;
            }

            Vector3 delta = velocity * dt + rootMotion;
            rootMotion = Vector3.zero;
            Move(delta);
        }

        void Move(Vector3 delta)
        {
            Vector3 position = transform.position;
            float feet = FeetOffset();
            float height = Height(feet);

            // Sideways, up to a wall in the way, and no more speed into it.
            Vector3 flat = new Vector3(delta.x, 0f, delta.z);
            float distance = flat.magnitude;
            if (distance > 0f)
            {
                Vector3 way = flat / distance;
                Vector3 origin = position + Vector3.up * (feet + stepHeight);
                float radius = capsuleRadius;
                if (Physics.Raycast(origin, way, out RaycastHit wall, distance + radius, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                {
                    flat = way * Mathf.Max(0f, wall.distance - radius);
                    Vector3 normal = wall.normal;
                    normal.y = 0f;
                    normal.Normalize();
                    float into = Vector3.Dot(velocity, normal);
                    if (into < 0f)
                    {
                        velocity -= normal * into;
                    }
                    disableAirControlUntilCollision = false;
                }
            }
            flat = PastBodies(position, flat, feet, height);
            position += flat;

            // Up or down, onto the ground when falling onto it or walking over it.
            bool wasGrounded = isGrounded;
            isGrounded = false;
            float feetY = position.y + feet;
            float newFeetY = feetY + delta.y;
            if (Motor.mustUngroundTime <= 0f && velocity.y <= 0f)
            {
                // Looked for from the top of the capsule, so a body sunk into the ground comes up onto it.
                Vector3 from = new Vector3(position.x, feetY + height, position.z);
                float length = height + Mathf.Max(0f, feetY - newFeetY) + (wasGrounded ? groundSnap : 0f);
                if (Physics.Raycast(from, Vector3.down, out RaycastHit ground, length, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                {
                    newFeetY = ground.point.y;
                    isGrounded = true;
                    velocity.y = 0f;
                    jumpCount = 0;
                    disableAirControlUntilCollision = false;
                }
            }
            position.y = newFeetY - feet;
            transform.position = position;
        }

        // Other living bodies, as upright cylinders of their capsules, are not walked into; along them is free.
        // A body whose rigid body this motor ignores is passed through.
        Vector3 PastBodies(Vector3 position, Vector3 flat, float feet, float height)
        {
            float feetY = position.y + feet;
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                CharacterMotor motor = other.characterMotor;
                if (!motor || motor == this || !motor.enabled || (other.healthComponent && !other.healthComponent.alive))
                {
                    continue;
                }
                Rigidbody rigidbody = other.GetComponent<Rigidbody>();
                if (rigidbody && ignoredRigidbodies != null && Array.IndexOf(ignoredRigidbodies, rigidbody) >= 0)
                {
                    continue;
                }
                Vector3 otherPosition = other.transform.position;
                float otherFeet = motor.FeetOffset();
                float otherFeetY = otherPosition.y + otherFeet;
                if (otherFeetY >= feetY + height || feetY >= otherFeetY + Height(otherFeet))
                {
                    continue;
                }
                Vector3 between = otherPosition - position;
                between.y = 0f;
                float distance = between.magnitude;
                if (distance < 1e-4f)
                {
                    continue;
                }
                Vector3 toward = between / distance;
                float into = Vector3.Dot(flat, toward);
                float room = Mathf.Max(0f, distance - capsuleRadius - motor.capsuleRadius);
                if (into > room)
                {
                    flat -= toward * (into - room);
                }
            }
            return flat;
        }

        // A body's height, from its feet offset.
        static float Height(float feet)
        {
            return Mathf.Max(-2f * feet, 1f);
        }

        // From the object's position down to the bottom of its capsule (as the body finds its feet).
        float FeetOffset()
        {
            CapsuleCollider capsule = Motor.Capsule;
            if (!capsule)
            {
                return 0f;
            }
            float half = Mathf.Max(capsule.height * 0.5f, capsule.radius);
            return transform.TransformPoint(capsule.center + Vector3.down * half).y - transform.position.y;
        }
    }
}
