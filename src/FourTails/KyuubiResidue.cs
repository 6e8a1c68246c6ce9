/*
 * Records on the server when a body enters Four-Tails form, and when it leaves by reverting rather
 * than collapsing, grants a timed residue buff lasting a share of that time. While the buff is on
 * the attacker, or on the owner of a clone, each hit that isn't self-damage, a DoT or zero-proc
 * also applies a burn. AddHooks wires the damage hook and attaches a KyuubiResidueAura to each
 * starting body that ShadowClones accepts as the character or a clone. OrbPrefab uses the same
 * test to pick the orb.
 */
using System.Collections.Generic;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    /// <summary>The Nine-Tails' lingering dark chakra.</summary>
    public static class KyuubiResidue
    {
        /// <summary>Floating-point server time when each body currently in Four-Tails form entered it.</summary>
        private static readonly Dictionary<CharacterBody, float> enteredAt = new Dictionary<CharacterBody, float>();

        public static BuffDef residueBuff;

        public static void Init(Sprite icon, Color color)
        {
            residueBuff = Modules.Content.CreateAndAddBuff(
                "NarutoShippudenKyuubiResidue",
                icon, color, false, false);
        }

        public static void AddHooks()
        {
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            CharacterBody.onBodyStartGlobal += OnBodyStart;
        }

        /// <summary>Entering the mode supersedes any old residue.</summary>
        public static void ServerEnter(CharacterBody body)
        {
            if (!NetworkServer.active || !body)
            {
                return;
            }

            // Overwrites any earlier entry, so re-entering restarts the timer.
            enteredAt[body] = Time.fixedTime;
            body.ClearTimedBuffs(residueBuff);
        }

        /// <summary>Leaving converts elapsed time once.</summary>
        public static void ServerExit(CharacterBody body)
        {
            if (!NetworkServer.active || !body || !enteredAt.TryGetValue(body, out float entered))
            {
                return;
            }

            // Removed before the collapse check, so a collapse still ends tracking, and later
            // exits do nothing until the next ServerEnter.
            enteredAt.Remove(body);

            FormGauge gauge = FormGauge.Of(body);
            // A gauge at or below 0.01 counts as emptied; if no gauge is found, the buff is still
            // granted.
            if (gauge && gauge.value <= 0.01f)
            {
                return; // The mode ended by collapse, not by reverting.
            }

            // Duration is time spent in form times residueShare, capped at residueMax; grants
            // shorter than residueMin are dropped, as are grants to dead bodies.
            float duration = Mathf.Min((Time.fixedTime - entered) * FourTailsStaticValues.residueShare, FourTailsStaticValues.residueMax);
            if (duration >= FourTailsStaticValues.residueMin && body.healthComponent && body.healthComponent.alive)
            {
                body.AddTimedBuff(residueBuff, duration);
            }
        }

        /// <summary>True for a body carrying residue, or a clone whose owner carries it.</summary>
        public static bool Active(CharacterBody body)
        {
            if (!body || !residueBuff)
            {
                return false;
            }

            if (body.HasBuff(residueBuff))
            {
                return true;
            }

            if (!ShadowClones.IsClone(body))
            {
                return false;
            }

            // A missing clone master, owner master or owner body returns false.
            CharacterMaster clone = body.master;
            CharacterMaster summoner = clone && clone.minionOwnership ? clone.minionOwnership.ownerMaster : null;
            CharacterBody owner = summoner ? summoner.GetBody() : null;
            return owner && owner.HasBuff(residueBuff);
        }

        public static bool Active(GameObject gameObject)
        {
            return gameObject && Active(gameObject.GetComponent<CharacterBody>());
        }

        public static GameObject OrbPrefab(GameObject gameObject)
        {
            // Falls back to the plain orb when the residue orb asset is missing.
            return Active(gameObject) && ShippudenAssets.kyuubiRasenganOrbPrefab
                ? ShippudenAssets.kyuubiRasenganOrbPrefab
                : ShippudenAssets.rasenganOrbPrefab;
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            if (!NetworkServer.active || report == null || report.damageInfo == null ||
                !report.victim || !report.victim.alive)
            {
                return;
            }

            CharacterBody attacker = report.attackerBody;
            if (!attacker || attacker == report.victimBody || report.dotType != DotController.DotIndex.None ||
                report.damageInfo.procCoefficient <= 0f)
            {
                return; // Self, non-proc and existing DoT damage cannot recursively propagate.
            }

            DamageTypeCombo type = report.damageInfo.damageType;
            // The DoT damage-type flag is a second guard against tick damage.
            if ((type.damageType & DamageType.DoT) != 0 || !Active(attacker))
            {
                return;
            }

            // The burn totals residueBurnShare of the hit's damage and is credited to the hitting
            // body, so a clone's burn belongs to the clone.
            InflictDotInfo dot = new InflictDotInfo
            {
                attackerObject = attacker.gameObject,
                victimObject = report.victim.gameObject,
                totalDamage = report.damageInfo.damage * FourTailsStaticValues.residueBurnShare,
                dotIndex = DotController.DotIndex.Burn,
                damageMultiplier = 1f
            };

            if (attacker.inventory)
            {
                // Lets the attacker's inventory adjust the dot before it is applied.
                StrengthenBurnUtils.CheckDotForUpgrade(attacker.inventory, ref dot);
            }

            DotController.InflictDot(ref dot);
        }

        private static void OnBodyStart(CharacterBody body)
        {
            // The authored owner and all ownership-verified clones use the same mode.
            if (ShadowClones.IsNaruto(body) || ShadowClones.IsClone(body))
            {
                // There is no server check here, so every machine that starts the body gets its
                // own aura component.
                body.gameObject.AddComponent<KyuubiResidueAura>();
            }
        }
    }
}
