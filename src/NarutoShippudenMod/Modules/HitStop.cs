using System;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Modules
{
    /// <summary>
    /// The meaty-hit freeze: when a counted body lands a heavy hit (at least three times its
    /// damage stat), both its model and the victim's stop moving for a moment, longer the heavier
    /// the hit.
    /// </summary>
    public static class HitStop
    {
        private const float meaty = 3f;
        private const float shortest = 0.05f;
        private const float longest = 0.12f;

        private static Func<CharacterBody, bool> include;

        public static void Init(Func<CharacterBody, bool> counted)
        {
            include = counted;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            CharacterBody attacker = report?.attackerBody;
            if (!attacker || attacker == report.victimBody || report.damageInfo == null || report.dotType != DotController.DotIndex.None
                || attacker.damage <= 0f || !include(attacker))
            {
                return;
            }

            // 3× freezes for the shortest time, 9× and more for the longest.
            float coefficient = report.damageInfo.damage / attacker.damage;
            if (coefficient < meaty)
            {
                return;
            }
            float duration = Mathf.Lerp(shortest, longest, Mathf.InverseLerp(meaty, 3f * meaty, coefficient));
            Freeze(attacker, duration);
            Freeze(report.victimBody, duration);
        }

        private static void Freeze(CharacterBody body, float duration)
        {
            Transform model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            Animator animator = model ? model.GetComponent<Animator>() : null;
            if (!animator)
            {
                return;
            }

            Frozen frozen = model.GetComponent<Frozen>();
            if (!frozen)
            {
                frozen = model.gameObject.AddComponent<Frozen>();
                frozen.animator = animator;
                frozen.speed = animator.speed;
                animator.speed = 0f;
            }
            frozen.until = Mathf.Max(frozen.until, Time.time + duration);
        }

        // Holds the animator still, then gives it back its speed and goes.
        private class Frozen : MonoBehaviour
        {
            public Animator animator;
            public float speed;
            public float until;

            private void Update()
            {
                if (Time.time < until)
                {
                    return;
                }
                if (animator)
                {
                    animator.speed = speed;
                }
                Destroy(this);
            }
        }
    }
}
