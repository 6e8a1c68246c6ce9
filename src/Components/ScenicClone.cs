/*
 * Drives a non-player clone model that plays animator states for a scene and removes itself after
 * a set lifetime or on Vanish. Spawn copies the origin's place, scale and skin; Play and PlayAfter
 * switch states, and LateUpdate fires a pending state once its delay has passed.
 */
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components {
    public class ScenicClone : MonoBehaviour {
        private Animator animator;
        private float lifetime;
        private float age;

        // A wait and the next act, for a clone settling into a pose on its own schedule
        private string nextState;
        private float nextAfter;
        private bool vanished;

        public static ScenicClone Spawn(Transform origin, string state, float lifetime, float speed = 1f, float turn = 0f) {
            if (!origin || !ShippudenAssets.clonePrefab) return null;

            // Turn is in degrees about world up, added to the origin's facing.
            var rotation = Quaternion.AngleAxis(turn, Vector3.up) * origin.rotation;
            var instance = UnityEngine.Object.Instantiate(ShippudenAssets.clonePrefab, origin.position, rotation);
            instance.transform.localScale = origin.lossyScale;
            ShippudenSkins.Dress(instance, ShippudenSkins.SkinOf(origin));

            var me = instance.AddComponent<ScenicClone>();
            me.lifetime = lifetime;
            me.animator = instance.GetComponent<Animator>();
            me.Play(state, speed, 0f);
            return me;
        }

        public void Play(string state, float speed = 1f, float blend = 0f) {
            // Any play, including a direct one, cancels a pending PlayAfter.
            nextState = null;
            if (!animator) return;
            animator.speed = speed;
            if (blend > 0f) animator.CrossFadeInFixedTime(state, blend, 0);
            else {
                // Update once, so the first frame already shows the new pose
                animator.Play(state, 0, 0f);
                animator.Update(0f);
            }
        }

        public void PlayAfter(string state, float delay) {
            nextState = state;
            // The delay counts from the clone's age, and a later call replaces an earlier one.
            nextAfter = age + delay;
        }

        public Vector3 BodyPosition {
            get {
                var pelvis = FindBone(transform, "2nrt00t0 pelvis");
                // Without the pelvis bone this falls back to one unit above the root.
                return pelvis ? pelvis.position : transform.position + Vector3.up;
            }
        }

        private static Transform FindBone(Transform root, string name) {
            // Searches inactive children too and returns the first name match; it scans the whole
            // hierarchy on each call.
            foreach (var transform in root.GetComponentsInChildren<Transform>(true)) {
                if (transform.name == name) return transform;
            }
            return null;
        }

        void LateUpdate() {
            age += Time.deltaTime;
            // A pending state keeps the animator's current speed; a lifetime of zero or less keeps
            // the clone until Vanish.
            if (nextState != null && age >= nextAfter) Play(nextState, animator ? animator.speed : 1f);
            if (lifetime > 0f && age >= lifetime) Vanish();
        }

        public void Vanish(bool puff = true) {
            // Repeat calls do nothing, so the puff plays once.
            if (vanished) return;
            vanished = true;
            if (puff && ShippudenAssets.clonePuffEffect) EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData { origin = BodyPosition, scale = 1f }, false);
            Destroy(gameObject);
        }
    }
}
