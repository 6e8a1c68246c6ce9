using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components
{
    /// <summary>Leans the model about the body's middle, so the whole mesh pitches over its middle instead of about its feet.</summary>
    [DefaultExecutionOrder(10000)]
    public class ModelTilt : MonoBehaviour
    {
        private const float pivotHeight = 0.9f; // where the body's middle sits on the model
        private const float easeRate = 14f;
        private const float maxPitch = 80f;

        private Quaternion target = Quaternion.identity;
        private Quaternion current = Quaternion.identity;
        private Transform restParent; // the transform the model rests under
        private bool tilted;

        public static void Set(GameObject bodyObject, float pitch)
        {
            ModelLocator locator = bodyObject ? bodyObject.GetComponent<ModelLocator>() : null;
            ModelTilt tilt = locator && locator.modelTransform ? locator.modelTransform.GetComponent<ModelTilt>() : null;
            if (tilt)
            {
                // Pitch is clamped to ±80 degrees. The tilt only eases there in LateUpdate.
                tilt.target = Quaternion.Euler(Mathf.Clamp(pitch, -maxPitch, maxPitch), 0f, 0f);
            }
        }

        /// <summary>How far above level a direction tips you, in the model's own terms.</summary>
        public static float PitchOf(Vector3 direction)
        {
            // Aiming upward gives a negative pitch. A direction 30° above level gives -30.
            return -Mathf.Asin(Mathf.Clamp(direction.normalized.y, -1f, 1f)) * Mathf.Rad2Deg;
        }

        private void Awake()
        {
            // The rest parent is captured once, when the component is added.
            restParent = transform.parent;
        }

        private void LateUpdate()
        {
            if (!restParent)
            {
                enabled = false; // owner reclaimed us
                return;
            }

            bool standing = Quaternion.Angle(target, Quaternion.identity) < 0.1f;
            if (!tilted && standing)
            {
                return; // at rest: leave the model's own rotation alone
            }

            // This easing is frame-rate independent. At 60 fps each frame closes about 21% of the
            // remaining gap.
            current = Quaternion.Slerp(current, target, 1f - Mathf.Exp(-easeRate * Time.deltaTime));

            // Within 0.5° of upright with an identity target, it snaps to rest and stops driving
            // the transform.
            if (standing && Quaternion.Angle(current, Quaternion.identity) < 0.5f)
            {
                current = Quaternion.identity;
                tilted = false;
                return;
            }

            tilted = true;

            // Pitch about the point above the origin where the body's middle is:
            //     rotation' = Tilt o rotation
            //     position' = pivot + Tilt o (position - pivot)
            Vector3 pivot = Vector3.up * pivotHeight;
            restParent.GetPositionAndRotation(out Vector3 restPosition, out Quaternion restRotation);
            // The execution order of 10000 runs this after other LateUpdates, so the tilt goes
            // over the final pose each frame.
            transform.SetPositionAndRotation(
                restPosition + restRotation * (pivot - current * pivot),
                restRotation * current);
        }
    }
}
