/*
 * Runs a scripted intro camera by taking over the local player's camera rig for a body and flying
 * it through keyframed shots around the body's feet. The caller feeds elapsed time through Update,
 * which also hooks the first matching rig; a private Stand then answers the rig each frame through
 * GetCameraState, which samples and scales the shot and pulls the eye in from walls. Release hands
 * the rig back with a blend and removes the Stand, and once released no rig is hooked again.
 */
using System.Reflection;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components {
    public class IntroCamera {
        /// <summary>
        /// Both fields are found by reflection and may be null; each use checks for that.
        /// </summary>
        private static readonly FieldInfo fadeAlpha = typeof(FadeToBlackManager).GetField("alpha", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        private static readonly FieldInfo lerpCameraState = typeof(CameraRigController).GetField("lerpCameraState", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        // A fade still draining isn't clear
        private const float clearEnough = 0.6f;
        /// <summary>
        /// Clear means no fade is counted and the fade alpha, when readable, is at most 0.6.
        /// </summary>
        public static bool ScreenClear() {
            if (FadeToBlackManager.fadeCount > 0) return false;
            return fadeAlpha == null || (float) fadeAlpha.GetValue(null) <= clearEnough;
        }

        /// <summary>
        /// Shots up to this distance are framed at the model's full scale, shots from framedScale
        /// on at scale 1.
        /// </summary>
        private const float scaledUpTo = 4f;
        private const float framedScale = 10f;

        public struct Shot {
            public float time;
            public float yaw;
            public float distance;
            public float height;
            // Height the shot looks at, up from the feet
            public float look;
            public float fov;

            public Shot(float time, float yaw, float distance, float height, float look, float fov = 60f) {
                this.time = time;
                this.yaw = yaw;
                this.distance = distance;
                this.height = height;
                this.look = look;
                this.fov = fov;
            }
        }

        private readonly GameObject body;
        private readonly Vector3 feet;
        private readonly Vector3 forward;
        private readonly Shot[] shots;
        private readonly float scale;

        private CameraRigController rig;
        private Stand stand;
        private bool released;
        private float time;

        /// <summary>
        /// The forward direction is flattened, and one shorter than about 0.03 falls back to world
        /// forward; the model's vertical scale is read once here.
        /// </summary>
        public IntroCamera(GameObject body, Vector3 feet, Vector3 forward, params Shot[] shots) {
            this.body = body;
            this.feet = feet;
            forward.y = 0f;
            this.forward = forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
            this.shots = shots;
            var locator = body ? body.GetComponent<ModelLocator>() : null;
            this.scale = locator && locator.modelTransform ? locator.modelTransform.lossyScale.y : 1f;
        }

        public void Update(float time) {
            this.time = time;
            if (rig || released) return;
            foreach (var candidate in CameraRigController.readOnlyInstancesList) {
                // Only the first rig whose target is the body, has no override and whose viewer
                // currently plays that same body is taken, and its fading is turned off while the
                // intro owns it.
                if (!candidate || candidate.target != body || candidate.hasOverride || !Own(candidate)) continue;
                rig = candidate;
                rig.enableFading = false;
                stand = Stand.Create(this, body);
                rig.SetOverrideCam(stand, 0f);
                return;
            }
        }

        private bool Own(CameraRigController candidate) {
            var viewer = candidate.viewer ? candidate.viewer.GetCurrentBody() : null;
            return viewer && viewer.gameObject == body;
        }

        public void Release(float blend) {
            released = true;
            if (rig) {
                rig.enableFading = true;
                if (stand && rig.IsOverrideCam(stand)) {
                    var owned = rig.currentCameraState;
                    // SetOverrideCam is called while the rig's current state faces the body's
                    // forward; the intro's own pose is then written to the lerp state, if
                    // reflection found it, and back to the current state.
                    var handback = owned;
                    handback.rotation = Quaternion.LookRotation(forward);
                    rig.currentCameraState = handback;
                    rig.SetOverrideCam(null, blend);
                    if (lerpCameraState != null) lerpCameraState.SetValue(rig, owned);
                    rig.currentCameraState = owned;
                }
                rig = null;
            }
            // The Stand is destroyed even if the rig had already dropped it.
            if (stand) Object.Destroy(stand.gameObject);
            stand = null;
        }

        private void GetCameraState(ref CameraState cameraState) {
            var shot = Sample(time);
            // Grow blends from the model scale to 1 as distance goes from 4 to 10: at distance 7
            // the smoothstep gives 0.5, so with a scale of 3 the shot is multiplied by 2.
            float grow = Mathf.Lerp(scale, 1f, Mathf.SmoothStep(0f, 1f, (shot.distance - scaledUpTo) / (framedScale - scaledUpTo)));
            var at = feet + Vector3.up * (shot.look * grow);
            var eye = feet + (Quaternion.AngleAxis(shot.yaw, Vector3.up) * forward * shot.distance + Vector3.up * shot.height) * grow;

            // Something between him and the eye: pull the eye in front of it
            var ray = eye - at;
            float length = ray.magnitude;
            // A 0.3 sphere swept from the look point toward the eye stops at the first world hit;
            // the eye moves there but never closer than 0.8.
            if (length > 0.01f && Physics.SphereCast(at, 0.3f, ray / length, out var hit, length, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)) {
                eye = at + ray / length * Mathf.Max(0.8f, hit.distance);
            }

            cameraState.position = eye;
            cameraState.rotation = Quaternion.LookRotation(at - eye);
            cameraState.fov = shot.fov;
        }

        private Shot Sample(float t) {
            // With no shots a fixed one is used, 6 away, 1.2 up, looking 1 up. Before the first
            // key the first shot holds, and after the last key the last one holds.
            if (shots.Length == 0) return new Shot(0f, 0f, 6f, 1.2f, 1f);
            if (t <= shots[0].time) return shots[0];
            for (int i = 1; i < shots.Length; i++) {
                var next = shots[i];
                if (t >= next.time) continue;
                var previous = shots[i - 1];
                // Between keys at 0 and 2, a t of 1 gives u of 0.5; the 0.001 floor keeps equal
                // key times from dividing by zero.
                float u = Mathf.SmoothStep(0f, 1f, (t - previous.time) / Mathf.Max(0.001f, next.time - previous.time));
                return new Shot(t, Mathf.Lerp(previous.yaw, next.yaw, u), Mathf.Lerp(previous.distance, next.distance, u), Mathf.Lerp(previous.height, next.height, u), Mathf.Lerp(previous.look, next.look, u), Mathf.Lerp(previous.fov, next.fov, u));
            }
            return shots[shots.Length - 1];
        }

        // The stand steers our camera's pose, not the rig's script's
        private class Stand : MonoBehaviour, ICameraStateProvider {
            private IntroCamera owner;
            private GameObject body;

            public static Stand Create(IntroCamera owner, GameObject body) {
                var stand = new GameObject("IntroCamera").AddComponent<Stand>();
                stand.owner = owner;
                stand.body = body;
                return stand;
            }

            void Update() {
                // Once the body is gone the stand removes itself.
                if (!body) Object.Destroy(gameObject);
            }

            public void GetCameraState(CameraRigController cameraRigController, ref CameraState cameraState) => owner.GetCameraState(ref cameraState);
            /// <summary>
            /// The player can't turn the view or see the HUD during the intro, but keeps control.
            /// </summary>
            public bool IsUserLookAllowed(CameraRigController cameraRigController) => false;
            public bool IsUserControlAllowed(CameraRigController cameraRigController) => true;
            public bool IsHudAllowed(CameraRigController cameraRigController) => false;
        }
    }
}
