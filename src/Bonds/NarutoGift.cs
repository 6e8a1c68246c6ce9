/*
 * Ties Naruto's bond to his Shadow Clones on the server. Escort summons a clone beside each gifted
 * survivor in range who has none. A damage hook then points those escorts at whatever their
 * survivor hits. Init must run once to attach the hook, and both actions are rate-limited per
 * survivor by KizunaKit.Ready under separate keys.
 */
using System.Collections.Generic;
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Networking;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Bonds
{
    public static class NarutoGift
    {
        /// <summary>
        /// Radius passed to KizunaGifts.Receivers when looking for survivors to escort.
        /// </summary>
        public const float range = 40f;
        /// <summary>
        /// Minimum gap between escort retargets caused by one survivor's hits.
        /// </summary>
        const float focusGap = 0.3f;
        public const float escortGap = 8f;

        public static void Init()
        {
            // Each call adds another handler, so Init should run once, or the hook fires more than
            // once per hit.
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
        }

        /// <summary>Naruto keeps a Shadow Clone beside each gifted survivor if he
        /// has none already.</summary>
        public static void Escort(CharacterBody naruto)
        {
            // Runs only on the server, and only for a body that KizunaGifts counts as a person.
            if (!NetworkServer.active || !KizunaGifts.IsPerson(naruto)) return;
            foreach (CharacterBody body in KizunaGifts.Receivers(naruto, range))
            {
                // Skips survivors who already have an escort from this master, then limits summons
                // per survivor to one per escortGap.
                if (ShadowClones.EscortsOf(naruto.master, body).Count > 0) continue;
                if (!KizunaKit.Ready(body, naruto, "NarutoEscort", escortGap)) continue;
                // Crossing up with the Naruto-to-survivor direction gives a horizontal sideways
                // vector; for a survivor along +z it points along +x, so the clone stands beside
                // Naruto rather than between them.
                Vector3 beside = Vector3.Cross(Vector3.up, Kizuna.Level(body.corePosition - naruto.corePosition, Vector3.forward));
                // The spot is 1.5 along that vector from Naruto's feet, placed on the ground and
                // lifted half a unit.
                Vector3 spot = ShadowClones.OnGround(naruto.footPosition + beside * 1.5f, 2f, 8f) + Vector3.up * 0.5f;
                Vector3 look = Kizuna.Level(body.corePosition - spot, Vector3.forward);
                if (ShadowClones.Summon(naruto, spot, Quaternion.LookRotation(look), true, body) != null)
                    {
                        // The gift is given only when the summon returns a clone.
                        KizunaGifts.Give(naruto, body, 25f);
                        Log.Info("[NarutoGift] a clone of his escorts " + body.name);
                    }
            }
        }

        /// <summary>An escort's hits line his crew up on whoever it fought.</summary>
        static void OnServerDamageDealt(DamageReport report)
        {
            CharacterBody attacker = report?.attackerBody;
            // Ignores hits with a missing party or a dead victim, same-team hits, echoed damage,
            // and hits by clones or by Naruto, so only the survivor's own hits steer the escorts.
            if (!attacker || !report.victimBody || !report.victim || !report.victim.alive) return;
            if (report.victimTeamIndex == report.attackerTeamIndex) return;
            if (KizunaKit.IsEcho(report.damageInfo) || ShadowClones.IsClone(attacker) || ShadowClones.IsNaruto(attacker)) return;
            foreach (CharacterBody naruto in KizunaGifts.Givers("QuaneniaNarutoShippudenBody"))
            {
                if (!KizunaGifts.Receives(naruto, attacker)) continue; // only a target of his bond

                List<CharacterMaster> escorts = ShadowClones.EscortsOf(naruto.master, attacker);
                // Retargeting for each survivor happens at most once per focusGap.
                if (escorts.Count == 0 || !KizunaKit.Ready(attacker, naruto, "NarutoEscortFocus", focusGap)) continue;
                // Every BaseAI on every escort is pointed at the victim.
                foreach (CharacterMaster escort in escorts)
                    foreach (BaseAI ai in escort.GetComponents<BaseAI>())
                        ShadowClones.Target(ai, report.victimBody);
            }
        }
    }
}
