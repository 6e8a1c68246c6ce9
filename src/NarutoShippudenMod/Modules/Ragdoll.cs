/*
 * Adds ragdoll physics to a model from a fixed table of parts. Setup indexes the model's
 * transforms by name, then gives each part it finds a kinematic rigidbody, a disabled collider
 * and, where the parent part already has a body, a CharacterJoint to that body. Every collider
 * shares a physics material taken from the commando body when that can be loaded. The bones that
 * got bodies go to the model's RagdollController in table order, together with the AimAnimator to
 * disable.
 */
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    // builds a ragdoll on the model's bones: rigidbodies, colliders and joints, handed to a RagdollController
    public static class Ragdoll
    {
        /// <summary>
        /// One table entry: bone name, parent and end bone names (null for none), collider radius
        /// in world units, rigidbody mass, and the joint's swing and twist limits in degrees.
        /// </summary>
        struct Part
        {
            public string bone;
            public string parent;
            public string end;
            public float radius;
            public float mass;
            public float swing;
            public float twist;
            public Part(string bone, string parent, string end, float radius, float mass, float swing, float twist)
            {
                this.bone = bone;
                this.parent = parent;
                this.end = end;
                this.radius = radius;
                this.mass = mass;
                this.swing = swing;
                this.twist = twist;
            }
        }

        const string P = "2nrt00t0 ";
        /// <summary>
        /// Parents must come before their children here, because a joint forms only when the
        /// parent's rigidbody already exists; pelvis has no parent so gets no joint, and head has
        /// no end so gets a sphere.
        /// </summary>
        static readonly Part[] parts =
        {
            new(P + "pelvis", null, P + "spine", 0.13f, 12f, 0f, 0f),
            new(P + "spine1", P + "pelvis", P + "neck", 0.14f, 10f, 25f, 20f),
            new(P + "head", P + "spine1", null, 0.11f, 4f, 35f, 30f),
            new(P + "l upperarm", P + "spine1", P + "l forearm", 0.05f, 2.5f, 70f, 30f),
            new(P + "l forearm", P + "l upperarm", P + "l hand", 0.045f, 1.5f, 60f, 15f),
            new(P + "r upperarm", P + "spine1", P + "r forearm", 0.05f, 2.5f, 70f, 30f),
            new(P + "r forearm", P + "r upperarm", P + "r hand", 0.045f, 1.5f, 60f, 15f),
            new(P + "l thigh", P + "pelvis", P + "l calf", 0.075f, 6f, 50f, 20f),
            new(P + "l calf", P + "l thigh", P + "l foot", 0.06f, 3.5f, 60f, 10f),
            new(P + "r thigh", P + "pelvis", P + "r calf", 0.075f, 6f, 50f, 20f),
            new(P + "r calf", P + "r thigh", P + "r foot", 0.06f, 3.5f, 60f, 10f),
        };

        public static void Setup(GameObject model)
        {
            Dictionary<string, Transform> bones = new();
            // Inactive children are included; when names repeat, the first transform found keeps
            // the name.
            foreach (Transform transform in model.GetComponentsInChildren<Transform>(true))
            {
                if (!bones.ContainsKey(transform.name)) bones[transform.name] = transform;
            }

            // borrow the physics material from the commando body's ragdoll colliders
            PhysicMaterial material = null;
            GameObject commando = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
            RagdollController commandoRagdoll = commando ? commando.GetComponentInChildren<RagdollController>() : null;
            // Without the commando prefab, its controller, or a second bone with a collider,
            // material stays null and the colliders get the default material.
            if (commandoRagdoll && commandoRagdoll.bones != null && commandoRagdoll.bones.Length > 1 && commandoRagdoll.bones[1])
            {
                Collider commandoCollider = commandoRagdoll.bones[1].GetComponent<Collider>();
                if (commandoCollider)
                    material = commandoCollider.sharedMaterial;
            }

            List<Transform> ragdollBones = new();
            Dictionary<string, Rigidbody> rigidbodies = new();
            foreach (Part part in parts)
            {
                if (!bones.TryGetValue(part.bone, out Transform transform))
                {
                    // A skipped bone also leaves its children without a parent body, so they get
                    // colliders but no joint.
                    Log.Error($"no {part.bone} bone on {model.name}: the ragdoll will be missing it");
                    continue;
                }

                transform.gameObject.layer = LayerIndex.ragdoll.intVal;
                Rigidbody rigidbody = transform.gameObject.AddComponent<Rigidbody>();
                rigidbody.mass = part.mass;
                // kinematic until the ragdoll controller enables it
                rigidbody.isKinematic = true;
                rigidbodies[part.bone] = rigidbody;

                // up the bone's long axis where it has a child, else straight up, in the bone's own space
                float radius = part.radius / Mathf.Max(0.0001f, transform.lossyScale.x);
                Collider collider;
                Vector3 axis;
                if (part.end != null && bones.TryGetValue(part.end, out Transform end))
                {
                    // Worked: an end bone at local (0, 0.3, 0.02) picks y, so the axis is up, the
                    // centre is (0, 0.15, 0.01) and the height is 0.3 plus two radii, spanning
                    // from this bone to the end bone.
                    Vector3 local = transform.InverseTransformPoint(end.position);
                    int direction = DominantAxis(local);
                    axis = AxisVector(direction) * Mathf.Sign(local[direction]);
                    CapsuleCollider capsule = transform.gameObject.AddComponent<CapsuleCollider>();
                    capsule.direction = direction;
                    capsule.center = local * 0.5f;
                    capsule.radius = radius;
                    capsule.height = Mathf.Abs(local[direction]) + 2f * radius;
                    collider = capsule;
                }
                else
                {
                    SphereCollider sphere = transform.gameObject.AddComponent<SphereCollider>();
                    // The sphere sits one world radius above the bone origin, converted into local
                    // space, and the joint axis is world up expressed locally.
                    sphere.center = transform.InverseTransformPoint(transform.position + Vector3.up * part.radius);
                    sphere.radius = radius;
                    axis = transform.InverseTransformDirection(Vector3.up).normalized;
                    collider = sphere;
                }
                collider.sharedMaterial = material;
                collider.enabled = false;

                // the joint sits on the part and connects to its parent's body
                if (part.parent != null && rigidbodies.TryGetValue(part.parent, out Rigidbody parentBody))
                {
                    CharacterJoint joint = transform.gameObject.AddComponent<CharacterJoint>();
                    joint.connectedBody = parentBody;
                    joint.axis = axis;
                    joint.swingAxis = Perpendicular(axis);
                    // Twist runs symmetrically from minus to plus the part's value and both swing
                    // limits share one value; a forearm, for example, gets a swing limit of 60 and
                    // twist between -15 and 15.
                    joint.lowTwistLimit = new SoftJointLimit { limit = -part.twist };
                    joint.highTwistLimit = new SoftJointLimit { limit = part.twist };
                    joint.swing1Limit = new SoftJointLimit { limit = part.swing };
                    joint.swing2Limit = new SoftJointLimit { limit = part.swing };
                    joint.enableProjection = true;
                }

                ragdollBones.Add(transform);
            }

            RagdollController controller = model.GetComponent<RagdollController>();
            if (!controller) controller = model.AddComponent<RagdollController>();
            // An existing controller is reused and its bones replaced; missing bones are simply
            // absent from the array.
            controller.bones = ragdollBones.ToArray();
            AimAnimator aimAnimator = model.GetComponent<AimAnimator>();
            controller.componentsToDisableOnRagdoll = aimAnimator ? new MonoBehaviour[] { aimAnimator } : new MonoBehaviour[0];
        }

        static int DominantAxis(Vector3 vector)
        {
            float x = Mathf.Abs(vector.x), y = Mathf.Abs(vector.y), z = Mathf.Abs(vector.z);
            // Ties go to x, then y: (0.2, 0.2, 0.1) gives 0 and (0, 0.2, 0.2) gives 1.
            return x >= y && x >= z ? 0 : y >= z ? 1 : 2;
        }

        static Vector3 AxisVector(int index) => index == 0 ? Vector3.right : index == 1 ? Vector3.up : Vector3.forward;

        static Vector3 Perpendicular(Vector3 axis)
        {
            // Crossing with up would give a near-zero vector for a near-vertical axis, so right is
            // used once the axis is within about 25 degrees of up or down (|dot| of 0.9 or more).
            Vector3 reference = Mathf.Abs(Vector3.Dot(axis, Vector3.up)) < 0.9f ? Vector3.up : Vector3.right;
            return Vector3.Cross(axis, reference).normalized;
        }
    }
}
