using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components {
    // the skin brings its own cloth - rope tails, a wrap and a hooded cloak rigged to its own bone
    // chains - and these sway it with the game's dynamic bones
    public static class SkinClothPhysics {
        /// <summary>
        /// Costume begins with P, so a costume bone also passes any P test; the scan below checks
        /// Costume first for that reason
        /// </summary>
        const string P = "2nrt00t0 ";
        const string Costume = "2nrt00t0 sasuke ";
        // the cloak's colliders ride wider than the body's
        const float capeWiden = 1.5f;

        public static void Setup(GameObject model) {
            if (!model) return;
            // either type can be missing on its own: without the collider type the cloth still
            // sways, only with no colliders
            var dynamicType = Type.GetType("DynamicBone, Assembly-CSharp");
            var colliderType = Type.GetType("DynamicBoneCollider, Assembly-CSharp");
            if (dynamicType == null) { Log.Warning("the game's DynamicBone wasn't found: Naruto's skin's cloth won't sway"); return; }

            var bones = new Dictionary<string, Transform>();
            var roots = new List<Transform>();
            foreach (var child in model.GetComponentsInChildren<Transform>(true)) {
                // names can repeat in the hierarchy; the first one found keeps the name and later
                // ones are never looked up
                if (!bones.ContainsKey(child.name)) bones[child.name] = child;
                // the costume's cloth pieces, each taken at the top of its own chain
                if (child.name.StartsWith(Costume) && child.parent && !child.parent.name.StartsWith(Costume)
                    && Array.Exists(cloth, part => child.name.Contains(part))) roots.Add(child);
                // the cloak lives in the rig itself: its chains and the weights at each hem
                else if (child.name.StartsWith(P) && child.parent && (child.name.EndsWith("cape bone1") || child.name.EndsWith("hem cloak"))) roots.Add(child);
            }

            var bodyParts = new List<Component>();
            var cloakParts = new List<Component>();
            if (colliderType != null) {
                // a capsule along each leg segment, from its joint to the next; the cloak's are wider
                foreach (var leg in legs) {
                    // a segment whose end bones aren't both found is skipped, so there can be
                    // fewer colliders than pairs
                    if (bones.TryGetValue(leg.Item1, out var top) && bones.TryGetValue(leg.Item2, out var bottom)) {
                        // tip is in the upper bone's frame: with the lower joint 0.4 along its
                        // local y, axis is 1, the body capsule is 0.4 + 2 × 0.09 = 0.58 tall, and
                        // the cloak's is 0.135 wide and 0.67 tall
                        var tip = top.InverseTransformPoint(bottom.position);
                        int axis = DominantAxis(tip);
                        bodyParts.Add(AddCapsule(colliderType, top, tip, axis, leg.Item3));
                        cloakParts.Add(AddCapsule(colliderType, top, tip, axis, leg.Item3 * capeWiden));
                    }
                }
            }
            // a capsule at each knee keeps the cloak's edge off the shins
            if (colliderType != null) {
                foreach (var side in new[] { "l", "r" }) {
                    // a zero tip gives a height of 2 × 0.16 = 0.32, just the two caps, so this is
                    // a sphere centred on the calf joint
                    if (bones.TryGetValue(P + side + " calf", out var calf)) cloakParts.Add(AddCapsule(colliderType, calf, Vector3.zero, 0, kneeRadius));
                }
            }

            var followFlaps = new List<CapeFollowLegs.Flap>();
            int following = 0;
            foreach (var root in roots) {
                // the cloak's pieces hang stiffer and follow his legs; the rest sway loosely
                bool cape = root.name.EndsWith("cape bone1") || root.name.EndsWith("hem cloak");
                // the follow records the root's current local rotation, so the pose at setup is
                // the rest it turns from
                if (cape) AddFollow(followFlaps, bones, root);
                var dynamicBone = root.gameObject.AddComponent(dynamicType);
                Set(dynamicBone, "m_Root", root);
                // Set drops any value whose type doesn't match the field, so these literals must
                // stay float and Vector3
                Set(dynamicBone, "m_UpdateRate", 60f);
                Set(dynamicBone, "m_Damping", cape ? 0.3f : 0.2f);
                Set(dynamicBone, "m_Elasticity", cape ? 0.12f : 0.08f);
                Set(dynamicBone, "m_Stiffness", cape ? 0.6f : 0.35f);
                Set(dynamicBone, "m_Inert", cape ? 0.15f : 0.3f);
                Set(dynamicBone, "m_Radius", cape ? 0.08f : 0.05f);
                Set(dynamicBone, "m_EndLength", 1f);
                Set(dynamicBone, "m_Gravity", new Vector3(0f, -0.002f, 0f));
                // cloak chains hit the widened leg capsules and the knee spheres; other cloth hits
                // only the body-width legs
                AddColliders(dynamicBone, cape ? cloakParts : bodyParts);
                if (cape) following++;
            }
            // the legs drive the cloak's chain roots; the dynamic bones then trail from the pose they're handed
            if (followFlaps.Count > 0) model.AddComponent<CapeFollowLegs>().flaps = followFlaps.ToArray();
            Log.Info($"Naruto's skin: {roots.Count} pieces of cloth swaying ({following} of the cloak, {followFlaps.Count} following his legs), {bodyParts.Count} leg colliders");
        }

        // the cloak bone's follow: the thigh -> calf line seen in the bone's parent frame
        static void AddFollow(List<CapeFollowLegs.Flap> flaps, Dictionary<string, Transform> bones, Transform root) {
            // every root starts with P (Costume does as well), so cutting P's length off leaves
            // the region name
            string region = root.name.Substring(P.Length);
            // any region not marked left is taken as the right side
            bool left = region.StartsWith("l ") || region.StartsWith("left ");
            // how firmly each region falls in with his legs
            float weight = region.Contains("frontcape") ? 0.8f : region.Contains("sidecape") ? 0.55f : region.Contains("hem") ? 0.6f : 0.3f;
            string side = left ? "l" : "r";
            if (!root.parent || !bones.TryGetValue(P + side + " thigh", out var thigh) || !bones.TryGetValue(P + side + " calf", out var calf)) return;
            // the thigh -> calf direction at setup, in the bone's parent frame; LateUpdate
            // measures the swing from this
            var rest = root.parent.InverseTransformDirection(calf.position - thigh.position);
            // coincident thigh and calf give no direction, so that bone gets no follow
            if (rest.sqrMagnitude < 1e-6f) return;
            flaps.Add(new CapeFollowLegs.Flap { bone = root, thigh = thigh, calf = calf, restLocal = root.localRotation, restThigh = rest.normalized, weight = weight });
        }

        // the tip is measured in the bone's local frame: major axis there, capsule height spanning the
        // bone's length plus both caps
        static Component AddCapsule(Type colliderType, Transform bone, Vector3 tip, int axis, float radius) {
            var collider = bone.gameObject.AddComponent(colliderType);
            Set(collider, "m_Center", tip * 0.5f);
            Set(collider, "m_Radius", radius);
            // the caps at both ends add 2 × radius on top of the bone's length along the axis
            Set(collider, "m_Height", Mathf.Abs(tip[axis]) + 2f * radius);
            // the collider's direction field is an enum; 0, 1 and 2 are converted by value
            SetEnum(collider, "m_Direction", axis);
            return collider;
        }

        // DynamicBone only sees the colliders its own field holds; the field is found by reflection
        // because its list type lives in the game's assembly
        static void AddColliders(Component dynamic, List<Component> colliders) {
            var field = dynamic.GetType().GetField("m_Colliders", BindingFlags.Public | BindingFlags.Instance);
            // an empty collider set leaves the bone's list alone; a null list is built from the
            // field's own type
            if (field == null || colliders.Count == 0) return;
            var list = field.GetValue(dynamic) as System.Collections.IList;
            if (list == null) { list = Activator.CreateInstance(field.FieldType) as System.Collections.IList; field.SetValue(dynamic, list); }
            if (list == null) return;
            foreach (var collider in colliders) list.Add(collider);
        }

        static void Set(Component component, string name, object value) {
            var field = component.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            // no conversion is tried: an int handed to a float field is skipped silently, as is a
            // missing field
            if (field != null && field.FieldType.IsInstanceOfType(value)) field.SetValue(component, value);
        }

        static void SetEnum(Component component, string name, int value) {
            var field = component.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null && field.FieldType.IsEnum) field.SetValue(component, Enum.ToObject(field.FieldType, value));
        }

        // the axis the vector points along, so the capsule's ends are where the bone has them
        static int DominantAxis(Vector3 vector) {
            float x = Mathf.Abs(vector.x), y = Mathf.Abs(vector.y), z = Mathf.Abs(vector.z);
            // ties go to the earlier axis, x before y before z; a zero vector gives x
            return x >= y && x >= z ? 0 : y >= z ? 1 : 2;
        }

        static readonly string[] cloth = { "wear", "rope" };
        const float kneeRadius = 0.16f;
        static readonly (string, string, float)[] legs =
        {
            ("2nrt00t0 l thigh", "2nrt00t0 l calf", 0.09f), ("2nrt00t0 r thigh", "2nrt00t0 r calf", 0.09f),
            ("2nrt00t0 l calf", "2nrt00t0 l foot", 0.08f), ("2nrt00t0 r calf", "2nrt00t0 r foot", 0.08f)
        };

        // after the animator's pose each frame, the cloak's chain roots follow the thigh -> calf line
        [DefaultExecutionOrder(-60)]
        public class CapeFollowLegs : MonoBehaviour {
            public Flap[] flaps;
            [Serializable] public class Flap { public Transform bone, thigh, calf; public Quaternion restLocal; public Vector3 restThigh; public float weight; }

            /// <summary>
            /// order -60 puts this LateUpdate ahead of default-order scripts' LateUpdate in the
            /// same frame
            /// </summary>
            void LateUpdate() {
                if (flaps == null) return;
                foreach (var flap in flaps) {
                    if (flap == null || !flap.bone || !flap.thigh || !flap.calf || !flap.bone.parent) continue;
                    var now = flap.bone.parent.InverseTransformDirection(flap.calf.position - flap.thigh.position);
                    if (now.sqrMagnitude < 1e-6f) continue;
                    // only a share of the swing rides along (built from identity, so 1 is the full turn)
                    var turn = Quaternion.FromToRotation(flap.restThigh, now.normalized);
                    // the rotation is rebuilt from restLocal every frame, so whatever the animator
                    // set on this bone is replaced; the turn is applied in the parent's frame
                    flap.bone.localRotation = Quaternion.Slerp(Quaternion.identity, turn, flap.weight) * flap.restLocal;
                }
            }
        }
    }

}
namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components {
    // one arm reaching out in front of him while he talks, palm turned; run after the animator,
    // with the hand and finger bones eased back toward their bind pose
    [DefaultExecutionOrder(9000)]
    public class TalkPose : MonoBehaviour {
        public bool on;
        const float fadeIn = 0.25f, fadeOut = 0.2f;
        // off to his right a little, up and ahead
        static readonly Vector3 reach = new Vector3(0.14f, 1.1f, 0.8f);
        float weight, palmSign = 1f;
        Transform upper, lower, hand, index, little;
        readonly List<Transform> straight = new List<Transform>();
        readonly List<Quaternion> straightRotation = new List<Quaternion>();

        /// <summary>
        /// one per model: a later call returns the existing one without finding the bones again
        /// </summary>
        public static TalkPose Get(Transform model) {
            var existing = model.GetComponent<TalkPose>();
            if (existing) return existing;
            var result = model.gameObject.AddComponent<TalkPose>();
            result.upper = ArmReach.Bone(model, "2nrt00t0 r upperarm");
            result.lower = ArmReach.Bone(model, "2nrt00t0 r forearm");
            result.hand = ArmReach.Bone(model, "2nrt00t0 r hand");
            result.index = ArmReach.Bone(model, "2nrt00t0 r finger1");
            result.little = ArmReach.Bone(model, "2nrt00t0 r finger4");
            // the same palm turn the held-out hand uses
            result.palmSign = HeldOutHand.Get(model).PalmSign;
            result.FindStraight(model);
            return result;
        }

        // the hand and its finger bones, with the skinned bones' bind poses giving each one's rest turn
        // from its parent
        void FindStraight(Transform model) {
            if (!hand) return;
            SkinnedMeshRenderer skinned = null;
            foreach (var candidate in model.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                if (candidate.sharedMesh && (!skinned || candidate.bones.Length > skinned.bones.Length)) skinned = candidate;
            if (!skinned) return;
            var bones = skinned.bones;
            var bindposes = skinned.sharedMesh.bindposes;
            var localBoneToModel = new Dictionary<Transform, Matrix4x4>();
            // bones and bind poses pair by index, stopping at the shorter array
            for (int i = 0; i < bones.Length && i < bindposes.Length; i++)
                if (bones[i]) localBoneToModel[bones[i]] = bindposes[i].inverse;
            foreach (var part in hand.GetComponentsInChildren<Transform>(true)) {
                // only the hand itself and descendants with finger in their name
                if (part != hand && !part.name.Contains("finger")) continue;
                // a part or parent outside the chosen skin's bones is left out
                if (part.parent && localBoneToModel.TryGetValue(part, out var anchoredAt)
                    && localBoneToModel.TryGetValue(part.parent, out var parentAt)) {
                    straight.Add(part);
                    // parent inverse times child gives the child's bind transform relative to its
                    // parent; both lists grow together so their indices match
                    straightRotation.Add((parentAt.inverse * anchoredAt).rotation);
                }
            }
        }

        bool whole => upper && lower && hand;

        /// <summary>
        /// order 9000 runs this after CapeFollowLegs and other lower-order LateUpdates
        /// </summary>
        void LateUpdate() {
            // the step is deltaTime / fade, so 0 -> 1 takes 0.25 s and 1 -> 0 takes 0.2 s
            weight = Mathf.MoveTowards(weight, on ? 1f : 0f, Time.deltaTime / (on ? fadeIn : fadeOut));
            // at zero weight, or with an arm bone missing, the animator's pose is left as is
            if (weight <= 0f || !whole) return;
            var rig = transform;
            // the target slides from the animated hand toward the reach point as weight rises
            ArmReach.Reach(upper, lower, hand, Vector3.Lerp(hand.position, rig.TransformPoint(reach), weight),
                -rig.up + rig.right * 0.3f);
            for (int i = 0; i < straight.Count; i++)
                if (straight[i]) straight[i].localRotation = Quaternion.Slerp(straight[i].localRotation, straightRotation[i], weight);
            // the span across the knuckles turned toward the palm's own side
            if (index && little)
                ArmReach.FacePalm(lower, hand, ArmReach.Across(hand, index, little) * palmSign,
                    -rig.right + rig.up * 0.35f, weight);
        }
    }
}
