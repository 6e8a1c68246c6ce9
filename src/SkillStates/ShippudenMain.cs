using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using UnityEngine;

// Running a wall. You hit a wall and you climb — the jump key holds you onto
// the wall; the move keys say how fast and which way along it. Let go and you
// fall like anyone else; reach the top and you are stood on the ledge.
namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    /// <summary>
    /// The authority decides climbing from input and raycasts; other clients infer it from motion.
    /// Gravity is switched off through an anti-gravity count, so every switch off must be matched
    /// by one switch back on.
    /// </summary>
    public class ShippudenMain : GenericCharacterMain
    {
        const float chestHeight = 1.2f;
        const float shinHeight = 0.35f;      // the shins, for the ledge
        /// <summary>
        /// Both the steepest wall normal allowed (|normal.y| under 0.6) and the reach added to the
        /// capsule radius in FindWall.
        /// </summary>
        const float maxWallNormalUp = 0.6f;  // how tilted a wall may be
        const float wallAcceleration = 90f;  // snap, not inertia
        const float wallTurnRate = 12f;
        /// <summary>
        /// Metres per second pushed into the wall each tick, on top of the motion along it.
        /// </summary>
        internal const float stickSpeed = 1f; // what keeps a foot on it

        // How little you move to hold a wall instead of running up it.
        const float stillSpeed = 0.5f;

        // Where the ledge carries a leap.
        const float ledgeForwardCoefficient = 0.5f;

        const float headingTurnRate = 720f; // degrees per second

        // A wall being looked at counts only if the aim runs along it.
        const float aimAlongWall = 0.35f;

        /// <summary>
        /// Off a wall, a remote body counts as climbing only if it falls no faster than this.
        /// </summary>
        const float remoteStickSpeed = 2f;    // what says we are on one
        /// <summary>
        /// Once climbing, a remote body may fall up to the climb speed plus this much and still
        /// count.
        /// </summary>
        const float remoteFallMargin = 1.5f;  // climbing up counts as well

        // The wall layer's own names.
        const string wallLayer = "Wall, Override";
        const string runState = "WallRun";
        const string hangState = "WallHang";
        const string wallRunRate = "WallRun.playbackRate";
        const string wallHeadingParameter = "WallHeading";
        const string releaseState = "BufferEmpty";

        bool climbing;
        bool gravityOff;

        // Which way the wall faces us — from us outward, along the ground.
        Vector3 intoWall;
        Vector3 wallVelocity;   // our own speed along it, what the animation shows
        /// <summary>
        /// Degrees from straight up, negative and positive to either side; kept in -180..180 by
        /// TurnOnWall.
        /// </summary>
        float heading;          // where the move keys point, -90..90, 0 up
        float targetHeading;    // where the aim points
        bool snapHeading;       // onto the first wall, not turning around it

        string wallAnimation;                 // the clip on the model now, null for none
        /// <summary>
        /// Cached so the controller's parameter list is scanned once per state.
        /// </summary>
        int headingParameterFound;            // 0 unlooked, 1 there, -1 not

        /// <summary>
        /// Negative means the direction's turn speed is not held by this state; otherwise it is the
        /// value to restore.
        /// </summary>
        float normalTurnSpeed = -1f;

        // A wall we came off in the previous state still faces us.
        Vector3 resumeWall;

        public override void OnEnter()
        {
            base.OnEnter();
            var cast = GetComponent<RasenganCast>();
            if (cast)
            {
                // The wall a leap came off still faces us.
                if (isAuthority) resumeWall = cast.wallInto;
                // Cleared on every machine so a stale wall is never carried into a later state.
                cast.wallInto = Vector3.zero;
            }
        }

        public override void GatherInputs()
        {
            base.GatherInputs();

            // Sprinting is forward. A sprint held while we aim or attack away
            // from where the move keys point is dropped.
            if (sprintInputReceived && hasInputBank && characterBody &&
                Attacking())
            {
                Vector3 aim = inputBank.aimDirection;
                aim.y = 0f;
                Vector3 move = inputBank.moveVector;
                move.y = 0f;

                // With a dot under cos 60° = 0.5, aim and keys are more than 60° apart, so the
                // sprint is dropped.
                if (Vector3.Dot(aim.normalized, move.normalized) <
                    attackSprintMinDot)
                    sprintInputReceived = false;
            }
        }

        bool Attacking()
        {
            return characterBody.shouldAim || inputBank.skill1.down ||
                   inputBank.skill2.down || inputBank.skill4.down;
        }

        // How close to forward counts as running ahead while we aim.
        static readonly float attackSprintMinDot = Mathf.Cos(60f * Mathf.Deg2Rad);

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Only the authority runs the grab logic; elsewhere the state is read from replicated
            // motion.
            if (isAuthority) UpdateClimbing();
            else UpdateRemoteClimbing();

            if (climbing) FaceWall();
            // Runs on every machine, so remote clients play the wall animation as well.
            UpdateWallAnimation();
        }

        public override void Update()
        {
            base.Update();
            if (climbing) FaceWall();
            TurnOnWall();
        }

        public override void OnExit()
        {
            // Hands the wall on so the next ShippudenMain can grab it again at once (see
            // WallDirection).
            if (climbing && isAuthority)
                RasenganCast.Get(gameObject).wallInto = intoWall;

            // Before base.OnExit, so gravity and turn speed come back even when the state is
            // replaced in mid-climb.
            StopClimbing();
            UpdateWallAnimation();  // nothing it left playing under the next state
            base.OnExit();
        }

        // A jump pressed in the air against a wall is not spent on a jump: it
        // is kept for holding onto the wall.
        public override void ProcessJump()
        {
            if (hasCharacterMotor && jumpInputReceived && !characterMotor.isGrounded &&
                FindWall(chestHeight, WallDirection(), out _))
            {
                // Swallowing the jump keeps it from being spent as an air jump while on the wall.
                jumpInputReceived = false;
                return;
            }
            base.ProcessJump();
        }

        // The wall visible from the chest is the one climbed.
        void UpdateClimbing()
        {
            if (!hasCharacterMotor || !hasInputBank)
            {
                StopClimbing();
                return;
            }

            // Off the ground, the held jump key grabs the wall.
            bool grab = inputBank.jump.down && !characterMotor.isGrounded;
            RaycastHit hit = default;
            bool wall = grab && FindWall(chestHeight, WallDirection(), out hit);
            // Cleared after its one use, so a later grab looks where the keys point.
            resumeWall = Vector3.zero;  // a carried-over wall serves one frame only

            if (wall)
            {
                Climb(hit);
                return;
            }

            // Came off a wall while running up it, the jump still held and the
            // shins still against it: the chest is over the top, so vault onto
            // the ledge.
            if (climbing)
            {
                bool up = wallVelocity.y > 0.5f;
                Vector3 intoLedge = intoWall;
                // Stopped before the vault, so gravity is back on for the upward shove.
                StopClimbing();

                if (grab && up && FindWall(shinHeight, intoLedge, out hit))
                {
                    // At least 9 m/s upward, so a slow body still clears the ledge.
                    float vaultSpeed = Mathf.Max(9f, ClimbSpeed());
                    characterMotor.velocity = Vector3.up * vaultSpeed +
                                              intoLedge * characterBody.moveSpeed * ledgeForwardCoefficient;
                }
            }
        }

        void Climb(RaycastHit wall)
        {
            Vector3 toward = WallInto(wall);

            if (!climbing)
            {
                climbing = true;
                intoWall = toward;
                wallVelocity = Vector3.zero;
                targetHeading = 0f;
                snapHeading = true; // meets it dead ahead, not swinging around
            }
            else
            {
                // Follow the wall round a bend: turn toward it whatever the aim
                // does; hold still on a plane.
                intoWall = Vector3.Slerp(intoWall, toward,
                    1f - Mathf.Exp(-wallTurnRate * Time.fixedDeltaTime)).normalized;
            }

            // SetGravity counts changes only, so calling it every tick adds to the anti-gravity
            // count once.
            SetGravity(false);

            Vector3 move = moveVector;
            move.y = 0f;
            if (move.sqrMagnitude > 0.01f) move.Normalize();

            // Pushing into the wall climbs it; pushing sideways runs along it.
            float alongWall = Vector3.Dot(move, intoWall);
            // The move with its part into the wall removed. Into the wall becomes upward, sideways
            // stays sideways; pulling away climbs down.
            Vector3 across = move - intoWall * alongWall;

            // Example: 7 m/s body speed times 1.5 sprint multiplier times 1.25 is about 13 m/s at
            // full press.
            Vector3 wanted = (Vector3.up * alongWall + across) * ClimbSpeed();

            // Accelerate toward the pace the keys want rather than reaching it
            // at once.
            wallVelocity = Vector3.MoveTowards(wallVelocity, wanted,
                               wallAcceleration * Time.fixedDeltaTime);

            // Pressed lightly against the wall on top of that.
            characterMotor.velocity = wallVelocity + intoWall * stickSpeed;
            characterMotor.moveDirection = Vector3.zero;
        }

        float ClimbSpeed()
        {
            // With no body to read, the base move speed stands in.
            if (!characterBody) return moveSpeedStat * 1.25f;
            float speed = characterBody.moveSpeed;

            // The climb always runs at sprinting pace.
            if (!characterBody.isSprinting)
                speed *= characterBody.sprintingSpeedMultiplier;

            return speed * 1.25f;
        }

        // Off the wall, and the game's own gravity back.
        void StopClimbing()
        {
            climbing = false;
            wallVelocity = Vector3.zero;
            SetGravity(true);
            ReleaseFacing();
        }

        static Vector3 WallInto(RaycastHit wall)
        {
            Vector3 onWall = wall.normal;
            onWall.y = 0f;
            return -onWall.normalized;
        }

        void SetGravity(bool on)
        {
            // An unchanged state returns early, so each change moves the count by exactly one.
            if (!hasCharacterMotor || gravityOff == !on) return;
            gravityOff = !on;

            CharacterGravityParameters parameters = characterMotor.gravityParameters;
            // Counted, not set, so other sources of anti-gravity keep theirs.
            parameters.channeledAntiGravityGranterCount += on ? -1 : 1;
            characterMotor.gravityParameters = parameters;
        }

        // Faces the body into the wall and holds it there.
        void FaceWall()
        {
            if (!hasCharacterDirection) return;

            // The original turn speed is saved only once; zeroing it keeps the body from turning
            // away from the wall.
            if (normalTurnSpeed < 0f)
            {
                normalTurnSpeed = characterDirection.turnSpeed;
                characterDirection.turnSpeed = 0f;
            }

            characterDirection.moveVector = intoWall;
            characterDirection.forward = intoWall;
        }

        void ReleaseFacing()
        {
            if (normalTurnSpeed >= 0f && hasCharacterDirection)
                characterDirection.turnSpeed = normalTurnSpeed;
            normalTurnSpeed = -1f;
        }

        // The keys, as far as they point at anything to climb.
        Vector3 WallDirection()
        {
            if (climbing) return intoWall;
            // A wall handed over from the previous state takes priority over the keys for one
            // frame.
            if (resumeWall.sqrMagnitude > 0.01f) return resumeWall;

            Vector3 move = moveVector;
            move.y = 0f;
            // Standing still, the aim picks the wall to look for.
            if (move.sqrMagnitude < 0.01f && hasInputBank)
            {
                move = inputBank.aimDirection;
                move.y = 0f;
            }
            return move;
        }

        // Only the authority decides when we are climbing. Everyone else
        // guesses it from the body's motion and a wall in front of it.
        void UpdateRemoteClimbing()
        {
            bool wasClimbing = climbing;
            climbing = false;

            float fall = wasClimbing ? ClimbSpeed() + remoteFallMargin : remoteStickSpeed;

            if (hasCharacterMotor && !characterMotor.isGrounded &&
                estimatedVelocity.y >= -fall)
            {
                // An already-climbing body keeps searching toward its wall; otherwise it searches
                // where it faces.
                Vector3 facing = wasClimbing ? intoWall : hasCharacterDirection
                    ? characterDirection.forward : transform.forward;

                if (FindWall(chestHeight, facing, out RaycastHit wall))
                {
                    climbing = true;
                    Vector3 toward = WallInto(wall);
                    intoWall = wasClimbing
                        ? Vector3.Slerp(intoWall, toward,
                              1f - Mathf.Exp(-wallTurnRate * Time.fixedDeltaTime)).normalized
                        : toward;

                    // Our own motion along it, without the push into it.
                    wallVelocity = estimatedVelocity -
                                   intoWall * Vector3.Dot(estimatedVelocity, intoWall);

                    // Onto a different wall: meet it dead ahead, not turning
                    // around to it.
                    if (!wasClimbing)
                    {
                        targetHeading = 0f;
                        snapHeading = true;
                    }
                }
            }

            if (!climbing)
            {
                wallVelocity = Vector3.zero;
                // Remote clients never switch gravity, so only the facing is given back.
                if (wasClimbing) ReleaseFacing();
            }
        }

        // A wall across the way, within reach of the capsule at the given
        // height and steep enough to count.
        bool FindWall(float height, Vector3 direction, out RaycastHit hit)
        {
            direction.y = 0f;
            // Returns false when the direction is flat or too short, or when there is no motor.
            if (direction.sqrMagnitude < 0.01f || !hasCharacterMotor)
            {
                hit = default;
                return false;
            }

            Vector3 origin = characterBody.footPosition + Vector3.up * height;
            // Reach is the capsule radius plus 0.6 m.
            float length = characterMotor.capsuleRadius + maxWallNormalUp;

            return Physics.Raycast(origin, direction.normalized, out hit, length, LayerIndex.world.mask,
                       QueryTriggerInteraction.Ignore) &&
                   Mathf.Abs(hit.normal.y) < maxWallNormalUp;
        }

        // Which way the move keys go along the wall. Moving, the motion
        // decides; held at a stop while aiming, the aim may, so long as it runs
        // along the wall rather than into it. Left alone, the heading holds.
        // Onto a new wall it snaps.
        void UpdateHeading(bool moving)
        {
            Vector3 toward = Vector3.zero;

            if (moving)
            {
                toward = wallVelocity;
            }
            else if (characterBody && characterBody.shouldAim && hasInputBank)
            {
                Vector3 aimed = inputBank.aimDirection;
                Vector3 along = aimed - intoWall * Vector3.Dot(aimed, intoWall);
                // The aim has to run along the wall by at least 0.35 of its length, or the heading
                // is left where it is.
                if (along.magnitude >= aimAlongWall) toward = along;
            }

            if (toward.sqrMagnitude >= 0.0001f)
            {
                Vector3 across = Vector3.Cross(Vector3.up, intoWall);
                // 0 is straight up and ±90 is along the wall; straight down gives ±180.
                targetHeading = Mathf.Atan2(-Vector3.Dot(toward, across), toward.y) * Mathf.Rad2Deg;
            }

            // On a new wall the heading jumps to the target and does not turn toward it.
            if (snapHeading) { heading = targetHeading; snapHeading = false; }
        }

        // Turning onto a wall, at the heading turn rate rather than at once.
        void TurnOnWall()
        {
            if (!climbing) return;

            heading = Mathf.DeltaAngle(0f,
                          Mathf.MoveTowardsAngle(heading, targetHeading, headingTurnRate * Time.deltaTime));

            Animator animator = modelAnimator;
            if (HasHeadingParameter(animator))
                animator.SetFloat(wallHeadingParameter, heading);
        }

        // The wall animation plays while we climb, a straight fall as itself.
        void UpdateWallAnimation()
        {
            Animator animator = modelAnimator;
            bool moving = wallVelocity.magnitude > stillSpeed;

            string wanted = null;
            if (climbing)
            {
                UpdateHeading(moving);

                string state = moving ? runState : hangState;
                if (HasState(animator, state)) wanted = state;
            }

            if (wanted != wallAnimation)
            {
                // Leaving the clip cross-fades to the empty state; a null-to-null change plays
                // nothing.
                if (wanted != null || wallAnimation != null)
                    PlayCrossfade(wallLayer, wanted ?? releaseState, 0.15f);
                // A missing state leaves wanted null, so a controller without wall clips plays
                // nothing.
                wallAnimation = wanted;
            }

            if (wanted != null && moving && animator)
            {
                float climb = Mathf.Max(1f, ClimbSpeed());
                animator.SetFloat(wallRunRate,
                    Mathf.Clamp(wallVelocity.magnitude / climb, 0.3f, 1.5f));
            }
        }

        static bool HasState(Animator animator, string state)
        {
            if (!animator) return false;
            int layer = animator.GetLayerIndex(wallLayer);
            return layer >= 0 && animator.HasState(layer, Animator.StringToHash(state));
        }

        // Not every controller carries the heading parameter.
        bool HasHeadingParameter(Animator animator)
        {
            if (!animator) return false;
            if (headingParameterFound == 0)
            {
                // Marked absent before the scan, so a missing parameter is looked for only once.
                headingParameterFound = -1;
                foreach (AnimatorControllerParameter parameter in animator.parameters)
                    if (parameter.name == wallHeadingParameter) headingParameterFound = 1;
            }
            return headingParameterFound > 0;
        }
    }
}
