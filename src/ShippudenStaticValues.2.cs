/*
 * Holds the fixed tuning numbers for the survivor as constants, plus three per-step duration
 * arrays, grouped by ability: clones and experience, the ground, clone and air combos, Rasengan
 * and its clone variant, the Fuma transformation, the Rasen-Shuriken and the horde landing.
 * Nothing here computes anything; other code reads the values. The token builder in this document
 * formats several of them into the ability descriptions, multiplying fractions and coefficients by
 * 100 to show percentages, so editing a value here also changes the number the player reads.
 */
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenStaticValues
    {
        /// <summary>
        /// In the clone group, cloneHealthFraction and cloneDamageFraction reach players as 40% and
        /// 35% after the token builder multiplies them by 100, and maxClones is printed as the
        /// clone cap, 4.
        /// </summary>
        public const float modelScale = 1.17f;
        public const int maxClones = 4;
        public const float finisherCloneCooldown = 8f;
        public const float cloneLifetime = 25f;
        public const float cloneHealthFraction = 0.4f;
        public const float cloneDamageFraction = 0.35f;

        /// <summary>
        /// Of the experience values, learnedDamagePerPoint 0.4 appears as +40% a point in the
        /// Rasengan text. experienceAttackSpeed 0.06, experienceDuration 8 and experienceMaxStacks
        /// 10 appear together as +6% attack speed for 8s, up to 10.
        /// </summary>
        public const float learnedLifetime = 15f;
        public const float learnedDamagePerPoint = 0.4f;
        public const float learnedRadiusPerPoint = 0.1f;
        public const float learnedMaxRadius = 10f;
        public const float experienceAttackSpeed = 0.06f;
        public const float experienceDuration = 8f;
        public const int experienceMaxStacks = 10;
        public const float cloneTargetLeash = 25f;
        public const float cloneStuckTime = 4f;
        public const float cloneLeashDistance = 40f;
        public const float cloneAppearDuration = 0.3f;
        public const float climbSpeedCoefficient = 1.25f;
        public const float climbWallDistance = 0.6f;
        public const float climbLedgeBoost = 9f;

        /// <summary>
        /// Unlike the consts, these arrays are static readonly, so only the reference is fixed. Any
        /// code can overwrite an element at runtime, and every reader sees the change.
        /// comboDurations and cloneComboDurations hold four entries each and airComboDurations
        /// holds two, so code indexing them by step must stay within those lengths.
        /// </summary>
        public static readonly float[] comboDurations = { 0.45f, 0.6f, 0.6f, 0.65f };
        public static readonly float[] cloneComboDurations = { 0.55f, 0.6f, 0.65f, 0.7f };
        public static readonly float[] airComboDurations = { 0.4f, 0.45f };

        /// <summary>
        /// Damage coefficients are multiples of base damage and are shown as percentages: 1.5
        /// becomes 150%, and the 3.2 finisher becomes 320%.
        /// </summary>
        public const float comboDamageCoefficient = 1.5f;
        public const float comboCloneDamageCoefficient = 0.8f;
        public const float comboFinisherDamageCoefficient = 3.2f;
        public const float comboFinisherForce = 800f;
        public const float comboFinisherKillForce = 2400f;
        public const float comboMoveSlow = 0.18f;

        public const float cloneComboDamageCoefficient = 1.2f;
        public const float cloneFinisherRange = 40f;
        public const float cloneFinisherDamageCoefficient = 3f;
        public const float cloneFinisherDuration = 0.8f;
        public const float cloneFinisherLaunch = 1600f;

        public const float airComboDamageCoefficient = 1.5f;
        public const float airComboFallSpeed = 2f;
        public const float airComboHoldTime = 0.6f;
        public const float airFollowRange = 10f;
        public const float airFollowAngle = 25f;
        public const float airFollowStop = 2f;
        public const float airFollowMax = 5f;
        public const float airFollowPercentTime = 0.3f;
        public const float airDiveAimAngle = 35f;
        public const float diveKickDamageCoefficient = 3f;
        public const float diveKickRadius = 5f;
        public const float diveKickSpeed = 38f;
        public const float diveKickMaxDuration = 2.5f;

        /// <summary>
        /// The Rasengan values shown to players are the 12m dash, 4 drill ticks at 75% and the 450%
        /// burst in 5.5m. The radius is printed with one optional decimal, so a whole value such as
        /// 5 would read 5m.
        /// </summary>
        public const float rasenganCooldown = 5f;
        public const float rasenganFormDuration = 0.18f;
        public const int rasenganDrillTicks = 4;
        public const float rasenganDrillDamageCoefficient = 0.75f;
        public const float rasenganDrillDuration = 0.35f;
        public const float rasenganDrillRadius = 2.5f;
        public const float rasenganDamageCoefficient = 4.5f;
        public const float rasenganRadius = 5.5f;
        public const float rasenganDashDistance = 12f;
        public const float rasenganDashSpeed = 42f;
        public const float rasenganForce = 900f;
        public const float rasenganLiftForce = 300f;
        public const float rasenganLaunchForce = 1800f;
        public const float rasenganDiveMinAngle = 25f;
        public const float rasenganDiveSpeed = 40f;
        public const float rasenganDiveMaxDuration = 2f;

        public const float rasenganOrbScale = 1.4f;
        public const float cloneRasenganJoinRange = 40f;
        public const float cloneRasenganSearchRadius = 15f;
        public const float cloneRasenganStagger = 0.15f;
        public const float cloneRasenganFormDuration = 0.2f;
        public const int cloneRasenganDrillTicks = 2;
        public const float cloneRasenganDrillDuration = 0.15f;
        public const float cloneRasenganDamageCoefficient = 2.5f;
        public const float cloneRasenganRadius = 3.5f;
        public const float cloneRasenganDashDistance = 18f;
        public const float cloneEmpoweredOrbScale = 1.35f;
        public const float cloneRasenganLook = 0.5f;
        public const float aimPointRange = 60f;

        /// <summary>
        /// Only fumaDuration, printed as 1.6s, and fumaDamageCoefficient, printed as 250%, appear
        /// in a description here.
        /// </summary>
        public const float fumaCooldown = 6f;
        public const float fumaDuration = 1.6f;
        public const float fumaSpeed = 30f;
        public const float fumaDamageCoefficient = 2.5f;
        public const float fumaHitRadius = 2.6f;
        public const float fumaHitInterval = 0.4f;
        public const float fumaInvulnerability = 0.25f;
        public const float fumaExitMomentum = 0.4f;
        public const float fumaSpinRate = 2.5f;
        public const float fumaCameraDepth = -12f;
        public const float fumaScale = 1.4f;
        public const float fumaPitch = 12f;
        public const float fumaRoll = 0f;

        /// <summary>
        /// The Rasen-Shuriken description draws several values from this group, all shown through
        /// the same 100× percentage rule: the clone count, dash distance, radius, cut count,
        /// per-clone cuts, cut and blast percentages, per-point bonus and the 10% backlash.
        /// </summary>
        public const float rasenShurikenCooldown = 12f;
        public const int rasenShurikenClones = 2;
        public const float rasenShurikenFormDuration = 0.45f;
        public const float rasenShurikenDashDistance = 20f;
        public const float rasenShurikenRadius = 7f;
        public const float rasenShurikenDuration = 1f;
        public const int rasenShurikenCuts = 8;
        public const int rasenShurikenCutsPerClone = 2;
        public const float rasenShurikenCutDamageCoefficient = 0.8f;
        public const float rasenShurikenCutProcCoefficient = 0.5f;
        public const float rasenShurikenPull = 1400f;
        public const float rasenShurikenBlastDamageCoefficient = 8f;
        public const float rasenShurikenBlastForce = 1600f;
        public const float rasenShurikenDamagePerPoint = 0.7f;
        public const float rasenShurikenRadiusPerPoint = 0.1f;
        public const float rasenShurikenMaxRadius = 12f;
        public const float rasenShurikenLearnedPerCut = 1f;
        public const float rasenShurikenBacklashHealthFraction = 0.1f;
        public const float rasenShurikenBacklashSpeed = 24f;
        public const float rasenShurikenBacklashLift = 11f;
        public const float rasenShurikenHandScale = 1f;

        public const float hordeLandingDamageCoefficient = 2f;
        public const float hordeLandingRadius = 3f;
    }
}
