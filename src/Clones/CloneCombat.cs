/*
 * KinPassThrough makes each character ignore collisions with the rigidbodies of its teammates that
 * also carry this component. All enabled instances share a static list and a version counter.
 * Enabling, disabling or a team change bumps the version. Each instance's FixedUpdate then
 * rebuilds its motor's ignored list once its cached version is stale. The other three types only
 * hold data for code outside this file.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Clones
{
    public class KinPassThrough : MonoBehaviour
    {
        private static readonly System.Collections.Generic.List<KinPassThrough> kin = new System.Collections.Generic.List<KinPassThrough>();
        private static int version;

        private CharacterBody body;
        private CharacterMotor motor;
        private Rigidbody ownRigidbody;
        private Rigidbody[] original;
        /// <summary>
        /// Starts at -1, and the version is always at least 1 once any instance is enabled, so the
        /// first FixedUpdate always rebuilds.
        /// </summary>
        private int builtFor = -1;
        private TeamIndex team = TeamIndex.None;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            motor = GetComponent<CharacterMotor>();
            ownRigidbody = GetComponent<Rigidbody>();
            // Captured once so that each rebuild starts from the motor's own ignored bodies rather
            // than adding teammates on top of an earlier result.
            original = motor && motor.ignoredRigidbodies != null ? motor.ignoredRigidbodies : new Rigidbody[0];
        }

        private void OnEnable()
        {
            kin.Add(this);
            version++;
        }

        private void OnDisable()
        {
            kin.Remove(this);
            version++;
            // Remaining instances rebuild at once so none keeps ignoring the departing rigidbody
            // until its next tick.
            foreach (KinPassThrough other in kin) other.Rebuild();
        }

        private TeamIndex TeamOf(KinPassThrough other) => other.body && other.body.teamComponent ? other.body.teamComponent.teamIndex : TeamIndex.None;
        private void FixedUpdate()
        {
            TeamIndex current = TeamOf(this);
            if (current != team)
            {
                team = current;
                version++;
            }
            if (builtFor != version) Rebuild();
        }

        private void Rebuild()
        {
            builtFor = version;
            if (!motor) return;
            System.Collections.Generic.List<Rigidbody> list = new System.Collections.Generic.List<Rigidbody>(original);
            // A body with no team gets only its original list.
            if (team != TeamIndex.None)
            {
                foreach (KinPassThrough other in kin)
                    if (other != this && other.ownRigidbody && TeamOf(other) == team)
                        list.Add(other.ownRigidbody);
            }
            motor.ignoredRigidbodies = list.ToArray();
        }
    }

    public class CloneTag : MonoBehaviour { }

    public class CloneStatsSnapshot : MonoBehaviour
    {
        public float maxHealth;
        public float damage;
        public int order;
        public float born;
        public CharacterBody escort;
    }

    public class CloneActivity : MonoBehaviour
    {
        public GameObject lastEnemy;
        public float lastStrike = float.NegativeInfinity;
    }
}
