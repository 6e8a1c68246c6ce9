/*
 * Gives the skin's cloth bones sway physics through the game's DynamicBone components, reached
 * only by reflection, and makes cloak flaps follow the legs. Setup indexes the model's bones by
 * name, picks the top bone of each cloth chain, builds capsule colliders along the legs and adds a
 * configured DynamicBone to each chain, with cloak chains getting the wider colliders. Cloak
 * chains with a matching thigh and calf also become flaps that CapeFollowLegs turns each frame by
 * a share of the leg's swing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components {
    public static class SkinClothPhysics {
        private const string P = "2nrt00t0 ";
        private const string Costume = P + "sasuke ";

        private static readonly string[] cloth = { "wear", "rope" };
        private static readonly (string, string, float)[] legs = {
            (P + "l thigh", P + "l calf", 0.09f),
            (P + "r thigh", P + "r calf", 0.09f),
            (P + "l calf", P + "l foot", 0.08f),
            (P + "r calf", P + "r foot", 0.08f),
        };

        // The cloak's leg colliders are wider than the rest of the cloth's
        private const float capeWiden = 1.5f;
        private const float kneeRadius = 0.16f;

        public static void Setup(GameObject model) {
            if (!model) return;
            // Without DynamicBone nothing is added; without the collider type the cloth still
            // sways but has no leg colliders.
            var dynamicBone = Type.GetType("DynamicBone, Assembly-CSharp");
            var collider = Type.GetType("DynamicBoneCollider, Assembly-CSharp");
            if (dynamicBone == null) {
                Log.Warning("the game's DynamicBone wasn't found: Naruto's skin's cloth won't sway");
                return;
            }

            var bones = new Dictionary<string, Transform>();
            var roots = new List<Transform>();
            foreach (var child in model.GetComponentsInChildren<Transform>(true)) {
                // When names repeat, the first bone found keeps the name.
                if (!bones.ContainsKey(child.name)) bones[child.name] = child;
                // A costume cloth piece counts only at the top of its chain, where the parent is
                // not a costume bone; cloak roots just need a parent.
                if (child.name.StartsWith(Costume) && child.parent && !child.parent.name.StartsWith(Costume) && Array.Exists(cloth, part => child.name.Contains(part))) roots.Add(child);
                else if (child.name.StartsWith(P) && child.parent && (child.name.EndsWith("cape bone1") || child.name.EndsWith("hem cloak"))) roots.Add(child);
            }

            // Head collects the base-radius leg capsules used by the costume cloth, body the
            // widened ones and the knee spheres used by the cloak.
            var head = new List<Component>();
            var body = new List<Component>();
            if (collider != null) {
                foreach (var (from, to, radius) in legs) {
                    if (!bones.TryGetValue(from, out var bone) || !bones.TryGetValue(to, out var end)) continue;
                    var tip = bone.InverseTransformPoint(end.position);
                    int axis = DominantAxis(tip);
                    head.Add(AddCapsule(collider, bone, tip, axis, radius));
                    // With capeWiden at 1.5, a thigh capsule of 0.09 becomes 0.135 for the cloak.
                    body.Add(AddCapsule(collider, bone, tip, axis, radius * capeWiden));
                }
                if (collider != null) {
                    foreach (var side in new[] { "l", "r" }) {
                        // A zero tip gives a capsule of height 0.32 centred on the calf bone, a
                        // sphere of radius 0.16 at the knee.
                        if (bones.TryGetValue(P + side + " calf", out var knee)) body.Add(AddCapsule(collider, knee, Vector3.zero, 0, kneeRadius));
                    }
                }
            }

            var flaps = new List<CapeFollowLegs.Flap>();
            int capes = 0;
            foreach (var root in roots) {
                bool cape = root.name.EndsWith("cape bone1") || root.name.EndsWith("hem cloak");
                if (cape) AddFollow(flaps, bones, root);

                var dynamic = root.gameObject.AddComponent(dynamicBone);
                Set(dynamic, "m_Root", root);
                Set(dynamic, "m_UpdateRate", 60f);
                // Cloak chains get more damping, elasticity and stiffness but less inertia than
                // the other cloth; Set skips any field whose name or type doesn't match.
                Set(dynamic, "m_Damping", cape ? 0.3f : 0.2f);
                Set(dynamic, "m_Elasticity", cape ? 0.12f : 0.08f);
                Set(dynamic, "m_Stiffness", cape ? 0.6f : 0.35f);
                Set(dynamic, "m_Inert", cape ? 0.15f : 0.3f);
                Set(dynamic, "m_Radius", cape ? 0.08f : 0.05f);
                Set(dynamic, "m_EndLength", 1f);
                Set(dynamic, "m_Gravity", new Vector3(0f, -0.002f, 0f));

                AddColliders(dynamic, cape ? body : head);
                if (cape) capes++;
            }

            if (flaps.Count > 0) model.AddComponent<CapeFollowLegs>().flaps = flaps.ToArray();
            // Head's count is the number of leg segments whose two bones were found.
            Log.Info($"Naruto's skin: {roots.Count} pieces of cloth swaying ({capes} of the cloak, {flaps.Count} following his legs), {head.Count} leg colliders");
        }

        private static void AddFollow(List<CapeFollowLegs.Flap> flaps, Dictionary<string, Transform> bones, Transform root) {
            var name = root.name.Substring(P.Length);
            // Side comes from the name after the shared prefix; any name not starting with l or
            // left is treated as the right side.
            bool left = name.StartsWith("l ") || name.StartsWith("left ");
            // Checks run in order, so a name containing frontcape gets 0.8 even if it also
            // contains hem.
            float weight = name.Contains("frontcape") ? 0.8f : name.Contains("sidecape") ? 0.55f : name.Contains("hem") ? 0.6f : 0.3f;

            string side = left ? "l" : "r";
            if (!root.parent || !bones.TryGetValue(P + side + " thigh", out var thigh) || !bones.TryGetValue(P + side + " calf", out var calf)) return;

            // The thigh-to-calf direction is stored in the flap's parent space at setup, as the
            // rest pose later swings are measured from.
            var down = root.parent.InverseTransformDirection(calf.position - thigh.position);
            if (down.sqrMagnitude < 0.000001f) return;

            flaps.Add(new CapeFollowLegs.Flap {
                bone = root,
                thigh = thigh,
                calf = calf,
                restLocal = root.localRotation,
                restThigh = down.normalized,
                weight = weight,
            });
        }

        private static Component AddCapsule(Type colliderType, Transform bone, Vector3 tip, int axis, float radius) {
            var capsule = bone.gameObject.AddComponent(colliderType);
            Set(capsule, "m_Center", tip * 0.5f);
            Set(capsule, "m_Radius", radius);
            // For a tip at (0, -0.4, 0) and radius 0.09, the axis is y, the centre sits at (0,
            // -0.2, 0) and the height is 0.4 + 0.18 = 0.58.
            Set(capsule, "m_Height", Mathf.Abs(tip[axis]) + 2f * radius);
            SetEnum(capsule, "m_Direction", axis);
            return capsule;
        }

        private static void AddColliders(Component dynamic, List<Component> colliders) {
            var field = dynamic.GetType().GetField("m_Colliders", BindingFlags.Instance | BindingFlags.Public);
            if (field == null || colliders.Count == 0) return;

            // A null collider list is first created from the field's own type, then the capsules
            // are appended.
            var held = field.GetValue(dynamic) as IList;
            if (held == null) {
                held = Activator.CreateInstance(field.FieldType) as IList;
                field.SetValue(dynamic, held);
            }
            if (held == null) return;
            foreach (var collider in colliders) held.Add(collider);
        }

        private static void Set(Component component, string name, object value) {
            var field = component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
            // A value whose type the field can't hold is skipped without error.
            if (field != null && field.FieldType.IsInstanceOfType(value)) field.SetValue(component, value);
        }

        private static void SetEnum(Component component, string name, int value) {
            var field = component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
            if (field != null && field.FieldType.IsEnum) field.SetValue(component, Enum.ToObject(field.FieldType, value));
        }

        private static int DominantAxis(Vector3 vector) {
            float x = Mathf.Abs(vector.x), y = Mathf.Abs(vector.y), z = Mathf.Abs(vector.z);
            if (x >= y && x >= z) return 0;
            // Ties go to x, then to y.
            return y >= z ? 1 : 2;
        }

        /// <summary>
        /// Order -60 runs this LateUpdate before scripts with the default order.
        /// </summary>
        [DefaultExecutionOrder(-60)]
        public class CapeFollowLegs : MonoBehaviour {
            public Flap[] flaps;

            void LateUpdate() {
                if (flaps == null) return;
                foreach (var flap in flaps) {
                    if (flap == null || !flap.bone || !flap.thigh || !flap.calf || !flap.bone.parent) continue;
                    var down = flap.bone.parent.InverseTransformDirection(flap.calf.position - flap.thigh.position);
                    if (down.sqrMagnitude < 0.000001f) continue;

                    var turn = Quaternion.FromToRotation(flap.restThigh, down.normalized);
                    // Weight scales the leg's turn: at 0.8, a 30 degree swing of the thigh-to-calf
                    // line turns the flap 24 degrees from its rest rotation.
                    flap.bone.localRotation = Quaternion.Slerp(Quaternion.identity, turn, flap.weight) * flap.restLocal;
                }
            }

            [Serializable]
            public class Flap {
                public Transform bone;
                public Transform thigh;
                public Transform calf;
                public Quaternion restLocal;
                public Vector3 restThigh;
                public float weight;
            }
        }
    }
}
