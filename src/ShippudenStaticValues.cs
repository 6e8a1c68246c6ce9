/*
 * Holds the survivor's numeric settings in one static class with no logic. They are grouped into
 * regions for the primary combo, Rasengan, clone Rasengan, Fuma Shuriken, Rasenshuriken, landing
 * hits, special and utility. Almost every value is const, so each reading expression gets the
 * literal at compile time. The duration arrays are static readonly instead: the reference is
 * fixed, but any element can still be overwritten at run time.
 */
using RoR2;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenStaticValues
    {
        public const float modelScale = 1.17f;

        /// <summary>
        /// One of the few int settings, like experienceMaxStacks, the tick and cut counts, and the
        /// Rendan kick counts.
        /// </summary>
        public const int maxClones = 4;
        public const float finisherCloneCooldown = 8f;
        public const float cloneLifetime = 25f;
        public const float cloneHealthFraction = 0.4f;
        public const float cloneDamageFraction = 0.35f;
        public const float learnedLifetime = 15f;
        public const float learnedDamagePerPoint = 0.4f;
        public const float learnedRadiusPerPoint = 0.1f;
        public const float learnedMaxRadius = 10f;
        public const float experienceAttackSpeed = 0.06f;
        public const float experienceDuration = 8f;
        public const int experienceMaxStacks = 10;
        /// <summary>
        /// cloneTargetLeash (25) is smaller than cloneLeashDistance (40).
        /// </summary>
        public const float cloneTargetLeash = 25f;
        public const float cloneStuckTime = 4f;
        public const float cloneLeashDistance = 40f;
        public const float cloneAppearDuration = 0.3f;

        public const float climbSpeedCoefficient = 1.25f;
        public const float climbWallDistance = 0.6f;
        public const float climbLedgeBoost = 9f;

        #region Primary
        /// <summary>
        /// Four entries. C# has no const arrays, so this is static readonly, and changing an
        /// element changes it for every later reader.
        /// </summary>
        public static readonly float[] comboDurations = new float[] { 0.45f, 0.6f, 0.6f, 0.65f };
        public const float comboDamageCoefficient = 1.5f;
        public const float comboCloneDamageCoefficient = 0.8f;
        public const float comboFinisherDamageCoefficient = 3.2f;
        public const float comboFinisherForce = 800f;
        public const float comboFinisherKillForce = 2400f;
        public const float comboMoveSlow = 0.18f;

        /// <summary>
        /// Also four entries, each longer than or equal to the matching entry in comboDurations,
        /// for example 0.55 against 0.45 for the first.
        /// </summary>
        public static readonly float[] cloneComboDurations = new float[] { 0.55f, 0.6f, 0.65f, 0.7f };
        public const float cloneComboDamageCoefficient = 1.2f;

        public const float cloneFinisherRange = 40f;
        public const float cloneFinisherDamageCoefficient = 3f;
        public const float cloneFinisherDuration = 0.8f;
        public const float cloneFinisherLaunch = 1600f;

        /// <summary>
        /// Two entries, half as many as the ground arrays above.
        /// </summary>
        public static readonly float[] airComboDurations = new float[] { 0.4f, 0.45f };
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
        #endregion

        #region Rasengan
        public const float rasenganCooldown = 5f;

        public const float rasenganFormDuration = 0.18f;
        /// <summary>
        /// Four ticks over 0.35 here, against two over 0.15 in cloneRasenganDrillTicks and
        /// cloneRasenganDrillDuration.
        /// </summary>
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
        #endregion

        #region Clone Rasengan
        public const float cloneRasenganJoinRange = 40f;
        public const float cloneRasenganSearchRadius = 15f;
        public const float cloneRasenganStagger = 0.15f;
        public const float cloneRasenganFormDuration = 0.2f;
        public const int cloneRasenganDrillTicks = 2;
        public const float cloneRasenganDrillDuration = 0.15f;
        public const float cloneRasenganDamageCoefficient = 2.5f;
        public const float cloneRasenganRadius = 3.5f;
        /// <summary>
        /// 18, longer than rasenganDashDistance (12).
        /// </summary>
        public const float cloneRasenganDashDistance = 18f;
        public const float cloneEmpoweredOrbScale = 1.35f;
        public const float cloneRasenganLook = 0.5f;
        #endregion

        /// <summary>
        /// Outside every region, between the clone Rasengan and Fuma Shuriken groups.
        /// </summary>
        public const float aimPointRange = 60f;

        #region Fuma Shuriken
        public const float fumaCooldown = 6f;
        public const float fumaDuration = 1.6f;
        public const float fumaSpeed = 30f;
        public const float fumaDamageCoefficient = 2.5f;
        public const float fumaHitRadius = 2.6f;
        public const float fumaHitInterval = 0.4f;
        public const float fumaInvulnerability = 0.25f;
        public const float fumaExitMomentum = 0.4f;
        public const float fumaSpinRate = 2.5f;
        /// <summary>
        /// The only negative value in the class.
        /// </summary>
        public const float fumaCameraDepth = -12f;
        public const float fumaScale = 1.4f;
        public const float fumaPitch = 12f;
        /// <summary>
        /// The only setting equal to zero.
        /// </summary>
        public const float fumaRoll = 0f;
        #endregion

        #region Rasenshuriken
        public const float rasenShurikenCooldown = 12f;
        /// <summary>
        /// rasenShurikenClones (2) times rasenShurikenCutsPerClone (2) gives 4, half of
        /// rasenShurikenCuts (8).
        /// </summary>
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
        /// <summary>
        /// Pairs with rasenShurikenMaxRadius the same way learnedRadiusPerPoint pairs with
        /// learnedMaxRadius above.
        /// </summary>
        public const float rasenShurikenRadiusPerPoint = 0.1f;
        public const float rasenShurikenMaxRadius = 12f;
        public const float rasenShurikenLearnedPerCut = 1f;

        public const float rasenShurikenBacklashHealthFraction = 0.1f;
        public const float rasenShurikenBacklashSpeed = 24f;
        public const float rasenShurikenBacklashLift = 11f;

        public const float rasenShurikenHandScale = 1f;
        #endregion

        #region Landing hits
        public const float hordeLandingDamageCoefficient = 2f;
        public const float hordeLandingRadius = 3f;
        #endregion

        #region Special
        public const float rendanCooldown = 10f;
        public const float rendanRange = 30f;
        public const float rendanAngle = 15f;
        public const float rendanRushSpeed = 45f;
        public const float rendanRushMaxTime = 0.6f;
        /// <summary>
        /// rendanKicks (4) is half of rendanMaxKicks (8).
        /// </summary>
        public const int rendanKicks = 4;
        public const int rendanMaxKicks = 8;
        public const float rendanKickInterval = 0.16f;
        public const float rendanKickDamageCoefficient = 1.5f;
        /// <summary>
        /// Four times 2.2 is 8.8, under rendanMaxLift (10), while five times 2.2 is 11, above it.
        /// </summary>
        public const float rendanLiftPerKick = 2.2f;
        public const float rendanMaxLift = 10f;
        public const float rendanHeelDamageCoefficient = 8f;
        public const float rendanWaveDamageCoefficient = 6f;
        public const float rendanWaveRadius = 8f;
        public const float rendanRise = 0.3f;
        public const float rendanFall = 0.25f;
        public const float rendanEmptyLeap = 15f;
        #endregion

        #region Utility
        /// <summary>
        /// At 14 this is the longest cooldown here, ahead of rasenShurikenCooldown (12),
        /// rendanCooldown (10), finisherCloneCooldown (8), fumaCooldown (6) and rasenganCooldown
        /// (5).
        /// </summary>
        public const float talkCooldown = 14f;
        public const float talkDuration = 3f;
        public const float talkRadius = 50f;
        /// <summary>
        /// talkFreeAfter and talkHold are both 0.5, and together they come to a third of
        /// talkDuration (3).
        /// </summary>
        public const float talkFreeAfter = 0.5f;
        public const float talkHold = 0.5f;
        public const float talkRefresh = 0.4f;
        #endregion
    }
}
