using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    /// <summary>
    /// Closes Kurama's hands around the held ball: both hands, the arm bones and the fingers.
    /// Each arm chain is laid along a cubic curve from the chest to a palm goal beside the ball,
    /// and runs in LateUpdate, after the animator, so it draws on top of the animated pose.
    /// </summary>
    [DefaultExecutionOrder(10050)]
    public class KuramaBallHands : MonoBehaviour
    {
        public Transform ball;
        public float grow;

        private class Hand
        {
            public float side;
            public Transform root;
            public Transform[] chain;
            public Transform palmSide;
            public Quaternion palmSideRest;
            public Transform[][] fingers;
            public Quaternion[][] rest;
        }

        private readonly Vector3[] curve = new Vector3[steps + 1];
        private readonly float[] along = new float[steps + 1];
        private readonly Vector3[] points = new Vector3[7];
        private readonly Quaternion[] turns = new Quaternion[6];

        private Hand right;
        private Hand left;
        private Transform chest;
        private SkinnedMeshRenderer mesh;
        private bool holding;
        private bool updatedOffscreen;

        private const string bonePrefix = "2bju00t0 ";

        // Joint positions along the arm, in the same units as armLength.
        private static readonly float[] joints = { 0f, 0.165f, 0.33f, 0.495f, 0.66f, 0.825f, 0.975f };

        // The palm goal's offset from the fist point, in the hand's frame.
        private static readonly Vector3 palm = new Vector3(0.035f, -0.045f, 0.09f);

        // Length of the whole arm chain before scaling.
        private const float armLength = 0.975f;

        // Distance of the fist from the ball's center, per unit of the ball's scale.
        private const float ballRim = 0.22f;

        // Arm scale at full reach.
        private const float size = 3f;

        // Downward tilt and inward yaw of the hand, in degrees.
        private const float under = 15f;

        private const float toward = 10f;

        // Offsets of the arm's root from the chest: out to the side and back.
        private const float rootAside = 0.12f;
        private const float rootBack = 0.15f;

        // Samples along the arm curve.
        private const int steps = 24;

        // Curl per finger segment, in degrees, and the spread of each finger's base.
        private static readonly float[] fingerCurl = { 30f, 42f, 36f };
        private static readonly float[] thumbCurl = { 12f, 26f, 24f };
        private static readonly float[] spread = { 0f, -8f, 0f, 7f, 14f };

        public static KuramaBallHands Get(CharacterBody body)
        {
            Transform model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            if (!model)
            {
                return null;
            }

            KuramaBallHands hands = model.GetComponent<KuramaBallHands>();
            if (hands)
            {
                // A component that is already attached but has no right hand is one whose build
                // failed; it is kept and null is returned, so the bone search runs only once per
                // model.
                return hands.right != null ? hands : null;
            }

            hands = model.gameObject.AddComponent<KuramaBallHands>();

            var found = new Dictionary<string, Transform>();
            foreach (Transform t in model.GetComponentsInChildren<Transform>(true))
            {
                // The first bone found under a name wins and later duplicates are ignored.
                if (t.name.StartsWith(bonePrefix) && !found.ContainsKey(t.name))
                {
                    found[t.name] = t;
                }
            }

            // Rest rotations are taken from the body prefab and keyed by bone name, so the
            // curl is applied on top of the rest pose.
            var rest = RestPose(body);

            hands.right = Build(found, rest, "rhand", 1f);
            hands.left = Build(found, rest, "lhand", -1f);
            if (hands.right == null || hands.left == null)
            {
                // Both hands are cleared so that LateUpdate lets go and later calls to Get return
                // null.
                hands.right = hands.left = null;
                return null;
            }

            hands.chest = KuramaOrbs.ArmRoot(body);

            ChildLocator cl = model.GetComponent<ChildLocator>();
            Transform h = cl ? cl.FindChild("KuramaHands") : null;
            hands.mesh = h ? h.GetComponent<SkinnedMeshRenderer>() : null;
            return hands;
        }

        private static Dictionary<string, Quaternion> RestPose(CharacterBody body)
        {
            var rest = new Dictionary<string, Quaternion>();
            // Without a prefab model the table stays empty, and Rest falls back to each bone's
            // current local rotation.
            GameObject prefab = body ? BodyCatalog.GetBodyPrefab(body.bodyIndex) : null;
            ModelLocator ml = prefab ? prefab.GetComponent<ModelLocator>() : null;
            Transform model = ml ? ml.modelTransform : null;
            if (!model)
            {
                return rest;
            }

            foreach (Transform t in model.GetComponentsInChildren<Transform>(true))
            {
                if (t.name.StartsWith(bonePrefix) && !rest.ContainsKey(t.name))
                {
                    rest[t.name] = t.localRotation;
                }
            }
            return rest;
        }

        private static Hand Build(Dictionary<string, Transform> found, Dictionary<string, Quaternion> rest, string which, float side)
        {
            string pfx = bonePrefix + which + " ";
            Transform Bone(string name)
            {
                found.TryGetValue(pfx + name, out Transform t);
                return t;
            }
            Quaternion Rest(Transform bone)
            {
                return bone && rest.TryGetValue(bone.name, out Quaternion q) ? q : (bone ? bone.localRotation : Quaternion.identity);
            }

            var hand = new Hand
            {
                side = side,
                root = Bone("trall"),
                chain = new Transform[7],
                fingers = new Transform[5][],
                rest = new Quaternion[5][],
            };
            for (int i = 0; i < 6; i++)
            {
                hand.chain[i] = Bone("arm0" + (i + 1));
            }
            hand.chain[6] = Bone("hand01");
            // The root and all seven chain bones are required. A missing palmSide or finger bone
            // is tolerated and skipped when posing.
            if (!hand.root || hand.chain.Any(bone => !bone))
            {
                return null;
            }

            hand.palmSide = Bone("hand02");
            hand.palmSideRest = Rest(hand.palmSide);
            for (int f = 0; f < 5; f++)
            {
                hand.fingers[f] = new[] { Bone("finger" + f), Bone("finger" + f + "1"), Bone("finger" + f + "2") };
                hand.rest[f] = new Quaternion[3];
                for (int i = 0; i < 3; i++)
                {
                    hand.rest[f][i] = Rest(hand.fingers[f][i]);
                }
            }

            return hand;
        }

        private void LateUpdate()
        {
            if (!ball || right == null || !chest)
            {
                LetGo();
                return;
            }

            // The renderer's own setting is saved only on the first held frame, so LetGo restores
            // it and not the forced true. Forcing it on makes the bounds follow the bones moved
            // here.
            if (!holding)
            {
                holding = true;
                if (mesh)
                {
                    updatedOffscreen = mesh.updateWhenOffscreen;
                    mesh.updateWhenOffscreen = true;
                }
            }

            // The grip eases in as the ball grows.
            float grip = Mathf.Clamp01(grow);
            // Ease-out: reach = 1 - (1 - grip)². For example, grip 0.5 gives 0.75, and grip 0 and
            // 1 stay 0 and 1.
            float reach = 1f - (1f - grip) * (1f - grip);

            Vector3 forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
            // A model facing straight up or down flattens to almost nothing, so world forward is
            // used instead.
            forward = forward.sqrMagnitude > 0.0001f ? forward.normalized : Vector3.forward;

            Vector3 toRight = Vector3.Cross(Vector3.up, forward);
            // Only the x scale is read. For example, a ball scale of 2 puts the fist 0.44 from the
            // center.
            float rim = ballRim * ball.lossyScale.x;
            Pose(right, ball.position, rim, forward, toRight, reach);
            Pose(left, ball.position, rim, forward, toRight, reach);
        }

        private void LetGo()
        {
            if (!holding)
            {
                return;
            }
            holding = false;
            if (mesh)
            {
                mesh.updateWhenOffscreen = updatedOffscreen;
            }
        }

        private void Pose(Hand hand, Vector3 center, float rim, Vector3 forward, Vector3 toRight, float reach)
        {
            // The scale floor keeps the arm from collapsing to zero at reach 0. At full reach the
            // scale is 3.
            float scale = Mathf.Max(0.01f, size * reach);
            Vector3 outward = toRight * hand.side;
            Vector3 root = chest.position + outward * rootAside - forward * rootBack;

            // The hand's frame: outward, yawed back by toward and tilted down by under.
            float tilt = under * Mathf.Deg2Rad;
            float yaw = toward * Mathf.Deg2Rad;
            // This is a unit vector, because outward and forward are orthogonal unit vectors and
            // both the cos and sin pairs square-sum to 1.
            Vector3 handOutward = (outward * Mathf.Cos(yaw) - forward * Mathf.Sin(yaw)) * Mathf.Cos(tilt) - Vector3.up * Mathf.Sin(tilt);
            Vector3 palmAxis = Vector3.ProjectOnPlane(Vector3.up + forward * 0.2f, handOutward).normalized;
            Quaternion handFrame = Quaternion.LookRotation(palmAxis, handOutward);

            // The fist moves from beside the chest to the ball's rim as reach grows; the palm
            // goal is offset from it in the hand's frame.
            Vector3 fist = Vector3.Lerp(root + Vector3.up * 0.3f + outward * 0.2f, center + handOutward * rim, reach);
            // Mirroring x by side keeps the two palm goals symmetric about the body.
            Vector3 palmGoal = fist - handFrame * new Vector3(palm.x * hand.side, palm.y, palm.z) * scale;
            Vector3 toFist = (outward * 0.75f + Vector3.up * 0.3f - forward * 0.6f).normalized;

            // When the goal is closer than the arm's extent, the curve's control points are
            // pushed apart until its length matches that extent.
            float extent = armLength * scale;
            float rPeak = 0f;
            // When the goal is at or past the extent, rPeak stays 0, so the curve runs straight
            // and the chain stretches to reach the goal.
            if (Vector3.Distance(root, palmGoal) < extent)
            {
                float lo = 0f;
                float hi = extent * 2f;
                // Bisection assumes the length grows with rPeak. Fourteen halvings of 2·extent
                // give about 0.00036 at extent 2.925.
                for (int i = 0; i < 14; i++)
                {
                    rPeak = 0.5f * (lo + hi);
                    if (Trace(root, root + toFist * rPeak, palmGoal - palmAxis * rPeak, palmGoal) < extent)
                    {
                        lo = rPeak;
                    }
                    else
                    {
                        hi = rPeak;
                    }
                }
            }
            // This refills curve and along for At with the final rPeak, which the loop may never
            // have traced.
            float length = Trace(root, root + toFist * rPeak, palmGoal - palmAxis * rPeak, palmGoal);

            for (int i = 0; i < joints.Length; i++)
            {
                // Joints are spaced in proportion to the curve length. For example, 0.495 lands at
                // about 0.508 of it, and the last joint lands on palmGoal.
                points[i] = At(joints[i] / armLength * length);
            }

            Vector3 up = handFrame * Vector3.up;
            Vector3 prev = palmAxis;
            // The walk runs from the hand back to the root, carrying up across each bend by the
            // smallest rotation, so the twist starts from the hand frame without flipping. A
            // zero-length segment reuses the previous direction.
            for (int i = 5; i >= 0; i--)
            {
                Vector3 next = points[i + 1] - points[i];
                next = next.sqrMagnitude > 1e-8f ? next.normalized : prev;
                up = Quaternion.FromToRotation(prev, next) * up;
                turns[i] = Quaternion.LookRotation(next, up);
                prev = next;
            }

            // The root's scale is set against its parent's world scale.
            Transform boneParent = hand.root.parent;
            // The floor avoids dividing by zero. For example, a parent scale of 2 and a scale of 3
            // give a local scale of 1.5.
            float parentScale = boneParent ? Mathf.Max(0.0001f, boneParent.lossyScale.x) : 1f;
            hand.root.SetPositionAndRotation(points[0], turns[0]);
            hand.root.localScale = Vector3.one * (scale / parentScale);
            // When the bones are nested, placing them from the root outward means no later parent
            // move shifts a child that has already been set.
            for (int i = 0; i < 6; i++)
            {
                hand.chain[i].SetPositionAndRotation(points[i], turns[i]);
            }

            // The hand takes handFrame rather than the curve's direction, so the palm faces the
            // ball however the arm bends.
            hand.chain[6].SetPositionAndRotation(points[6], handFrame);

            if (hand.palmSide)
            {
                // This is reset every frame, which overrides whatever the animator set.
                hand.palmSide.localRotation = hand.palmSideRest;
            }

            for (int f = 0; f < 5; f++)
            {
                float[] curl = f == 0 ? thumbCurl : fingerCurl;
                for (int i = 0; i < 3; i++)
                {
                    Transform bone = hand.fingers[f][i];
                    if (!bone)
                    {
                        continue;
                    }
                    Quaternion open = i == 0 ? Quaternion.AngleAxis(spread[f] * hand.side, Vector3.up) : Quaternion.identity;
                    // The spread turns only the base segment, mirrored by side, and the curl is
                    // applied about local x on top of the rest pose.
                    bone.localRotation = hand.rest[f][i] * open * Quaternion.AngleAxis(curl[i], Vector3.right);
                }
            }
        }

        /// <summary>
        /// The cubic's arc length over steps, filling the sample table for At.
        /// </summary>
        private float Trace(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            curve[0] = p0;
            along[0] = 0f;
            for (int step = 1; step <= steps; step++)
            {
                float t = step / (float)steps;
                float omt = 1f - t;
                curve[step] = omt * omt * omt * p0 + 3f * omt * omt * t * p1 + 3f * omt * t * t * p2 + t * t * t * p3;
                along[step] = along[step - 1] + Vector3.Distance(curve[step - 1], curve[step]);
            }
            return along[steps];
        }

        private Vector3 At(float distance)
        {
            for (int step = 1; step <= steps; step++)
            {
                // The step == steps case returns the last sample for distances past the end. A
                // zero-length segment returns its end point.
                if (along[step] >= distance || step == steps)
                {
                    float segment = along[step] - along[step - 1];
                    float frac = segment > 1e-6f ? Mathf.Clamp01((distance - along[step - 1]) / segment) : 1f;
                    return Vector3.Lerp(curve[step - 1], curve[step], frac);
                }
            }
            return curve[steps];
        }
    }

    /// <summary>Particle trail that travels between two points.</summary>
    public static class KuramaFlashStreak
    {
        /// <summary>The streak's trail prefab; when null, the dash trail is used.</summary>
        public static GameObject trailPrefab;

        /// <summary>Moves the trail from start to end over the given time, then stops its emitters; the object is destroyed after 1.2 seconds.</summary>
        public static void Draw(Vector3 start, Vector3 end, float time)
        {
            GameObject prefab = trailPrefab ? trailPrefab : ShippudenAssets.dashTrailPrefab;
            if (!prefab)
            {
                return;
            }
            // The small forward term keeps LookRotation from getting a zero vector when start
            // equals end.
            GameObject go = UnityEngine.Object.Instantiate(prefab, start, Quaternion.LookRotation(end - start + Vector3.forward * 0.001f));
            go.AddComponent<StreakMover>().Set(start, end, time);
            // This runs regardless of time, so with time above 1.2 the object is destroyed before
            // it reaches end.
            UnityEngine.Object.Destroy(go, 1.2f);
        }

        private class StreakMover : MonoBehaviour
        {
            private Vector3 from;
            private Vector3 to;
            private float time;
            private float age;

            public void Set(Vector3 from, Vector3 to, float time)
            {
                this.from = from;
                this.to = to;
                // The floor keeps age / time from dividing by zero.
                this.time = Mathf.Max(0.01f, time);
            }

            private void Update()
            {
                age += Time.deltaTime;
                transform.position = Vector3.Lerp(from, to, Mathf.Clamp01(age / time));
                // Once age passes time, this runs every frame. StopEmitting lets live particles
                // finish their lifetime.
                if (age > time)
                {
                    foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
                    {
                        particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                    }
                }
            }
        }
    }
}
