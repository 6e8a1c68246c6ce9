/*
 * Keeps a per-body air-chain record (a hit count, a spent flag and the time of the last hit) and
 * attaches it on first request through Get. Struck stamps the physics time, Striking compares
 * against it, and FixedUpdate clears all three whenever the motor reports grounded.
 */
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components
{
    /// <summary>Per-player air chain progress.</summary>
    public class AirChain : MonoBehaviour
    {
        public int hits = 0;
        public bool spent = false;
        /// <summary>
        /// Negative infinity keeps Striking false for any finite window until Struck is first
        /// called.
        /// </summary>
        private float struck = float.NegativeInfinity;
        private CharacterMotor motor;

        public static AirChain Get(GameObject body)
        {
            AirChain chain = body.GetComponent<AirChain>();
            return chain ? chain : body.AddComponent<AirChain>();
        }

        public void Struck()
        {
            struck = Time.fixedTime;
        }

        /// <summary>True while the last hit is recent enough that the chain should not fade yet.</summary>
        public bool Striking(float seconds)
        {
            return Time.fixedTime - struck <= seconds;
        }

        /// <summary>True when the aim is meaningfully below horizontal.</summary>
        public static bool LookingDown(Vector3 aim, float degrees)
        {
            // For 30 degrees the normalized y must be at most -0.5; a near-zero aim returns false
            // rather than being normalized.
            return aim.sqrMagnitude > 0.0001f &&
                aim.normalized.y <= -Mathf.Sin(degrees * Mathf.Deg2Rad);
        }

        private void Awake()
        {
            motor = GetComponent<CharacterMotor>();
        }

        private void FixedUpdate()
        {
            if (motor && motor.isGrounded)
            {
                hits = 0;
                spent = false;
                struck = float.NegativeInfinity;
            }
        }
    }
}
