using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components
{
    /// <summary>Turns its own transform, on every machine, with nothing to send.</summary>
    public class SpinAround : MonoBehaviour
    {
        /// <summary>Local to the spinning object, so whatever it is parented to decides where it points.</summary>
        public Vector3 axis = Vector3.up;
        public float degreesPerSecond = 900f;

        private void Update()
        {
            // Driven by local frame time, so each machine spins without syncing. At 900 degrees
            // per second that is 2.5 turns per second.
            transform.Rotate(axis, degreesPerSecond * Time.deltaTime, Space.Self);
        }
    }
}
