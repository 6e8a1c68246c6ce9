using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components
{
    /// <summary>Emits a trail briefly, then stops and destroys the object once its tail has faded.</summary>
    public class FadingTrail : MonoBehaviour
    {
        public float emitFor = 0.4f; // seconds of emission
        private TrailRenderer trail;
        private float age;

        private void Awake()
        {
            trail = GetComponent<TrailRenderer>();
        }

        private void Update()
        {
            age += Time.deltaTime;
            // Without a TrailRenderer, the object is never destroyed.
            if (!trail || age < emitFor)
            {
                return;
            }

            trail.emitting = false;
            // With emitFor 0.4 and a trail time of 1, the object is destroyed after 1.4 s.
            if (age > emitFor + trail.time) // the tail has fully faded
            {
                Destroy(gameObject);
            }
        }
    }
}
