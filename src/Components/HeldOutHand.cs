using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components
{
    /// <summary>Right hand offered out in front, the palm reaching for something held there.</summary>
    [DefaultExecutionOrder(9000)]
    public class HeldOutHand : MonoBehaviour
    {
        private const float overPalm = 0.17f;
        /// <summary>
        /// Over sits 0.25 back along the point bone's up from the point bone itself.
        /// </summary>
        private const float pointOverPalm = 0.42f;

        /// <summary>Where the offered palm is held, in the model's space: right, up, forward.</summary>
        private static readonly Vector3 held = new Vector3(0.1f, 0.98f, 0.42f);

        public float weight;
        private Transform upper, lower, hand, point, index, little;

        /// <summary>Where something held in the offered palm should hang, a little beside the body.</summary>
        public Vector3 Beside(float right, float ahead)
            => transform.TransformPoint(new Vector3(held.x + right, 0f, held.z + ahead));

        /// <summary>A point along the point bone, just past the palm, where a held orb rests.</summary>
        public Vector3 Over => whole
            ? point.position - point.up * (pointOverPalm - overPalm)
            : transform.TransformPoint(held);

        /// <summary>-1 when the palm normal opposes the point bone's up; +1 otherwise.</summary>
        public float PalmSign => whole && index && little
            ? Vector3.Dot(ArmReach.Across(hand, index, little), point.up) < 0f ? -1f : 1f
            : 1f;

        public static HeldOutHand Get(Transform model)
        {
            // Bones are looked up only when the component is first added.
            HeldOutHand held = model.GetComponent<HeldOutHand>();
            if (held)
            {
                return held;
            }

            held = model.gameObject.AddComponent<HeldOutHand>();
            held.upper = ArmReach.Bone(model, "2nrt00t0 r upperarm");
            held.lower = ArmReach.Bone(model, "2nrt00t0 r forearm");
            held.hand = ArmReach.Bone(model, "2nrt00t0 r hand");
            held.index = ArmReach.Bone(model, "2nrt00t0 r finger1");
            held.little = ArmReach.Bone(model, "2nrt00t0 r finger4");
            held.point = ArmReach.Bone(model, "RasenShurikenPoint");
            return held;
        }

        // A missing bone disarms the component rather than throwing on every LateUpdate.
        private bool whole => upper && lower && hand && point;

        private void LateUpdate()
        {
            // With a weight of 0, the animator's pose is left untouched.
            if (weight <= 0f || !whole)
            {
                return;
            }

            // Runs after the Animator has posed the arm.
            Transform body = transform;
            // The weight blends the palm goal from the animated hand position to the held point.
            Vector3 palm = Vector3.Lerp(hand.position, body.TransformPoint(held), weight);
            // The elbow hint points down, outward to the right, and slightly back.
            ArmReach.Reach(upper, lower, hand, palm, -body.up + body.right * 0.6f - body.forward * 0.3f);

            // Turn the hand so the point bone's up agrees with the body's own up.
            hand.rotation = Quaternion.Slerp(Quaternion.identity,
                Quaternion.FromToRotation(point.up, body.up), weight) * hand.rotation;

            // ...then yaw it so the point bone faces the way the body faces.
            Vector3 have = Vector3.ProjectOnPlane(point.forward, body.up);
            if (have.sqrMagnitude > 1e-6f)
            {
                hand.rotation = Quaternion.AngleAxis(
                    Vector3.SignedAngle(have, body.forward, body.up) * weight, body.up) * hand.rotation;
            }
        }
    }
}
