using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components
{
    /// <summary>Lowers air control and ignores fall damage during a launch until landing.</summary>
    public class LaunchFlight : MonoBehaviour
    {
        // Little steering while launched.
        public const float airControl = 0.1f;
        private const float maxDuration = 6f; // safety net for a missed landing

        // Grounded at cast: the jump must happen first, which needs a few physics steps.
        private const float minAirTime = 0.2f;

        private CharacterBody body;
        private CharacterMotor motor;
        private float normalAirControl;
        private float age;
        private bool airborne;

        /// <summary>Starts or restarts the flight on the body.</summary>
        public static void Begin(CharacterBody body, bool keepControl = false)
        {
            // An existing flight is reused, so a restart keeps the airControl captured when it was
            // first added.
            LaunchFlight flight = body.GetComponent<LaunchFlight>();
            if (!flight)
            {
                flight = body.gameObject.AddComponent<LaunchFlight>();
            }

            flight.age = 0f;
            // Resetting airborne means a body that has not lifted off yet is not ended by being
            // grounded.
            flight.airborne = false;
            body.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
            // AddComponent runs Awake first, so motor is already set for a new flight.
            if (flight.motor && !keepControl)
            {
                flight.motor.airControl = airControl;
            }
        }

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            motor = GetComponent<CharacterMotor>();
            if (motor)
            {
                normalAirControl = motor.airControl;
            }
        }

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (motor && !motor.isGrounded)
            {
                airborne = true;
            }

            // Ends on landing after having left the ground and 0.2 s have passed, or after 6 s
            // regardless.
            if ((airborne && motor && motor.isGrounded && age > minAirTime) || age > maxDuration)
            {
                Destroy(this);
            }
        }

        private void OnDestroy()
        {
            if (body)
            {
                body.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
            }

            if (motor)
            {
                // Restores the airControl read when the component was added.
                motor.airControl = normalAirControl;
            }
        }
    }
}
