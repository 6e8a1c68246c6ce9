using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components
{
    /// <summary>Two-bone reach and aim shared by action animation and any held-item IK.</summary>
    public static class ArmReach
    {
        /// <summary>Point an upper-limb chain at world <paramref name="target"/>.</summary>
        public static void Reach(Transform upper, Transform lower, Transform hand, Vector3 target, Vector3 elbowHint)
        {
            float upperLength = Vector3.Distance(upper.position, lower.position);
            float lowerLength = Vector3.Distance(lower.position, hand.position);
            // Degenerate bone lengths leave the pose unchanged.
            if (upperLength < 0.001f || lowerLength < 0.001f)
            {
                return;
            }

            Vector3 to = target - upper.position;
            // The clamp keeps the triangle solvable. The 0.999 keeps a straight arm from losing
            // its bend direction.
            float distance = Mathf.Clamp(to.magnitude, Mathf.Abs(upperLength - lowerLength) + 0.01f,
                (upperLength + lowerLength) * 0.999f);

            // Cosine rule at the elbow, never bending backwards.
            Vector3 upperDir = lower.position - upper.position;
            Vector3 lowerDir = hand.position - lower.position;
            float current = Vector3.Angle(-upperDir, lowerDir);
            // Cosine rule example: bones of 0.3 and 0.3 reaching 0.3 give a 60° elbow.
            float wanted = Mathf.Acos(Mathf.Clamp(
                (upperLength * upperLength + lowerLength * lowerLength - distance * distance) /
                (2f * upperLength * lowerLength), -1f, 1f)) * Mathf.Rad2Deg;

            // The bend axis comes from the current elbow plane. When the arm is straight, it falls
            // back to the hint, then to world up.
            Vector3 bend = Vector3.Cross(-upperDir, lowerDir);
            if (bend.sqrMagnitude < 1e-8f)
            {
                bend = Vector3.Cross(upperDir, elbowHint);
            }
            if (bend.sqrMagnitude < 1e-8f)
            {
                bend = Vector3.Cross(upperDir, Vector3.up);
            }
            lower.rotation = Quaternion.AngleAxis(wanted - current, bend.normalized) * lower.rotation;

            // Whole limb onto the goal, then twist about the arm itself so the elbow keeps its facing.
            upper.rotation = Quaternion.FromToRotation(hand.position - upper.position, to) * upper.rotation;

            Vector3 axis = to.normalized;
            Vector3 from = Vector3.ProjectOnPlane(lower.position - upper.position, axis);
            Vector3 wantedElbow = Vector3.ProjectOnPlane(elbowHint, axis);
            if (from.sqrMagnitude > 1e-6f && wantedElbow.sqrMagnitude > 1e-6f)
            {
                // Twisting about the shoulder-to-target line moves the elbow toward the hint
                // without moving the hand off that line.
                upper.rotation = Quaternion.AngleAxis(Vector3.SignedAngle(from, wantedElbow, axis), axis) * upper.rotation;
            }
        }

        /// <summary>Unit normal of the palm, from the wrist and two finger bones.</summary>
        public static Vector3 Across(Transform hand, Transform index, Transform little)
        {
            Vector3 mid = (index.position + little.position) * 0.5f;
            // The normal's sign depends on the order of index and little fingers.
            return Vector3.Cross(mid - hand.position, little.position - index.position).normalized;
        }

        /// <summary>Twist the forearm and hand about the forearm so their <paramref name="palm"/> direction
        /// turns toward <paramref name="toward"/>.</summary>
        /// <param name="palm">The palm face direction.</param>
        public static void FacePalm(Transform lower, Transform hand, Vector3 palm, Vector3 toward, float weight)
        {
            Vector3 axis = (hand.position - lower.position).normalized;
            Vector3 have = Vector3.ProjectOnPlane(palm, axis);
            Vector3 want = Vector3.ProjectOnPlane(toward, axis);
            if (have.sqrMagnitude < 1e-6f || want.sqrMagnitude < 1e-6f)
            {
                return;
            }

            // Half the weighted angle is applied to each of the two transforms.
            Quaternion twist = Quaternion.AngleAxis(Vector3.SignedAngle(have, want, axis) * weight * 0.5f, axis);
            lower.rotation = twist * lower.rotation;
            hand.rotation = twist * hand.rotation;
        }

        public static Transform Bone(Transform root, string name)
        {
            // Returns the first match by exact name, including inactive bones, or null when there
            // is none.
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                if (t.name == name)
                {
                    return t;
                }
            }

            return null;
        }
    }
}
