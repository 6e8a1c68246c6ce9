/*
 * Poses a spawned clone beside a held-out hand, reaching both its arms onto that hand's point and
 * turning its head toward it. On attaches the component, copies the hand's offsets and palm sign,
 * finds the clone's bones by name and poses at once. LateUpdate follows the hand until Release or
 * until the hand is gone, then eases the reach weight to zero while the arms keep aiming at the
 * last held point.
 */
using System;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components {
    /// <summary>
    /// Order 9100 runs this LateUpdate after scripts with a lower order, so its bone writes come
    /// late in the frame.
    /// </summary>
    [DefaultExecutionOrder(9100)]
    public class HandsOnHand : MonoBehaviour {
        private const float apart = 0.13f;
        private const float shortOf = 0.07f;
        /// <summary>
        /// Seconds for the reach weight to fall from 1 to 0 after letting go.
        /// </summary>
        private const float lowerTime = 0.18f;

        private readonly Transform[] upper = new Transform[2];
        private readonly Transform[] lower = new Transform[2];
        private readonly Transform[] hand = new Transform[2];
        private readonly Transform[] index = new Transform[2];
        private readonly Transform[] little = new Transform[2];

        private HeldOutHand his;
        private float aside;
        private float ahead;
        private float palmSign;
        /// <summary>
        /// While holding, this never falls: it keeps the highest weight the held-out hand has
        /// reached.
        /// </summary>
        private float weight;
        private bool released;
        
        private Vector3 last;
        private Transform head;

        public static void On(ScenicClone clone, HeldOutHand his, float aside, float ahead) {
            if (!clone || !his) return;

            var me = clone.gameObject.AddComponent<HandsOnHand>();
            me.his = his;
            me.aside = aside;
            me.ahead = ahead;
            me.palmSign = his.PalmSign;
            me.last = his.Over;

            var root = clone.transform;
            me.head = ArmReach.Bone(root, "2nrt00t0 head");
            for (int side = 0; side < 2; side++) {
                string s = side == 0 ? "l" : "r";
                me.upper[side] = ArmReach.Bone(root, "2nrt00t0 " + s + " upperarm");
                me.lower[side] = ArmReach.Bone(root, "2nrt00t0 " + s + " forearm");
                me.hand[side] = ArmReach.Bone(root, "2nrt00t0 " + s + " hand");
                me.index[side] = ArmReach.Bone(root, "2nrt00t0 " + s + " finger1");
                me.little[side] = ArmReach.Bone(root, "2nrt00t0 " + s + " finger4");
            }

            // Pose now so the clone's first frame already reaches.
            me.LateUpdate();
        }

        public void Release() => released = true;

        void LateUpdate() {
            if (!released && his) {
                last = his.Over;
                weight = Mathf.Max(weight, his.weight);
                transform.position = his.Beside(aside, ahead);
            } else {
                weight = Mathf.MoveTowards(weight, 0f, Time.deltaTime / lowerTime);
            }

            // Facing comes from the clone's flat offset from the held point; under 1 cm apart the
            // facing is left as it is and no reach happens this frame.
            Vector3 away = transform.position - last;
            away.y = 0f;
            if (away.sqrMagnitude < 0.0001f) return;
            away.Normalize();

            transform.rotation = Quaternion.LookRotation(-away, Vector3.up);
            if (weight <= 0f) return;

            Vector3 right = transform.right;
            for (int side = 0; side < 2; side++) {
                if (!upper[side] || !lower[side] || !hand[side]) continue;
                float sideSign = side == 0 ? -1f : 1f;
                // Each hand grips 0.13 to its own side of the held point and 0.07 back toward the
                // clone; at weight 0.5 the target lies halfway from where the animation put the
                // hand.
                Vector3 grip = last + right * (sideSign * apart) + away * shortOf;
                ArmReach.Reach(upper[side], lower[side], hand[side], Vector3.Lerp(hand[side].position, grip, weight), Vector3.down + right * (sideSign * 0.7f));
                if (!index[side] || !little[side]) continue;

                Vector3 across = ArmReach.Across(hand[side], index[side], little[side]) * (side == 0 ? -palmSign : palmSign);
                ArmReach.FacePalm(lower[side], hand[side], across, last - hand[side].position, weight);
            }

            if (head) {
                Quaternion turn = Quaternion.FromToRotation(transform.forward, (last - head.position).normalized);
                // The head turns toward the held point by up to 80% of the weight, applied on top
                // of its animated rotation.
                head.rotation = Quaternion.Slerp(Quaternion.identity, turn, weight * 0.8f) * head.rotation;
            }
        }
    }
}
