/*
 * Holds the per-body state of a rasengan cast: the orb object, up to two helper clones, and the
 * start time and speed. Begin resets any earlier cast, and Update tears it all down once the Body
 * state machine's state no longer implements IRasenganCast.
 */
using R2API.Networking;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components {
    public class RasenganCast : MonoBehaviour {
        public GameObject orb;
        public ScenicClone helper;
        public ScenicClone secondHelper;
        public readonly Vector3[] clonePlaces = new Vector3[2];
        public Vector3 cloneFacing = Vector3.forward;
        public Vector3 wallInto;
        public bool clonesOwed;

        private float startTime;
        public float speed = 1f;
        private bool active;
        private EntityStateMachine bodyMachine;

        public float age => Time.fixedTime - startTime;
        /// <summary>
        /// Reuses the body's component, so each body holds one cast at a time.
        /// </summary>
        public static RasenganCast Get(GameObject body) {
            var cast = body.GetComponent<RasenganCast>();
            return cast ? cast : body.AddComponent<RasenganCast>();
        }

        public void Begin(float attackSpeed) {
            Clear();
            active = true;
            startTime = Time.fixedTime;
            // Attack speed is floored at 0.1.
            speed = Mathf.Max(0.1f, attackSpeed);
        }

        // Their hands let go of the orb
        public void ReleaseHelpers() {
            // The clones stay; only their hold on the orb eases off.
            foreach (var helping in new[] { helper, secondHelper }) {
                var holding = helping ? helping.GetComponent<HandsOnHand>() : null;
                if (holding) holding.Release();
            }
        }

        public void DismissHelper(bool puff = true) {
            if (helper) helper.Vanish(puff);
            if (secondHelper) secondHelper.Vanish(puff);
            helper = secondHelper = null;
        }

        public void Clear() {
            DismissHelper();
            if (orb) Destroy(orb);
            orb = null;
            active = false;
        }

        void Update() {
            if (!active) return;

            // If the body's state isn't a cast any more, put things away
            if (!bodyMachine) bodyMachine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            // A missing Body state machine also counts as the cast ending.
            if (!bodyMachine || !(bodyMachine.state is IRasenganCast)) Clear();
        }

        void OnDestroy() => Clear();
    }
}
