/*
 * Holds the boss's tuning numbers as constants grouped by move, plus three parallel arrays for the
 * four-step basic combo. Most values are plain literals; a few are products that the compiler
 * folds at build time. Because these are const, other assemblies that read them keep the value
 * they were built with until they are rebuilt, while the static readonly arrays are read at run
 * time.
 */
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    public static class NarutoBossValues
    {
        /// <summary>
        /// Only leapDistance below builds on scale, so changing it moves that value too (12 × 2.5 =
        /// 30).
        /// </summary>
        public const float scale = 2.5f;

        public const float maxHealth = 2800f;
        /// <summary>
        /// Per-level health is 0.3 of maxHealth (840 / 2800).
        /// </summary>
        public const float levelHealth = 840f;
        public const float armor = 20f;
        public const float damage = 16f;
        /// <summary>
        /// Folds to 3.2, which is 0.2 of damage, but it repeats the literal 16 instead of referring
        /// to damage, so changing damage leaves this value as it is.
        /// </summary>
        public const float levelDamage = 0.2f * 16f;
        /// <summary>
        /// Folds to 12.
        /// </summary>
        public const float moveSpeed = 0.12f * 100f;
        public const float fourArmor = 10f;
        /// <summary>
        /// Folds to 0.2.
        /// </summary>
        public const float fourDamage = 0.02f * 10f;
        /// <summary>
        /// Folds to 0.33.
        /// </summary>
        public const float fourMoveSpeed = 0.11f * 3f;
        public const float mass = 3000f;
        /// <summary>
        /// 140 is 5% of maxHealth, and cloneLevelHealth keeps the boss's 0.3 level ratio (42 /
        /// 140).
        /// </summary>
        public const float cloneHealth = 140f;
        public const float cloneLevelHealth = 42f;
        /// <summary>
        /// Folds to 6.
        /// </summary>
        public const float cloneDamage = 3f * 2f;
        /// <summary>
        /// Folds to 1.2, which is 0.2 of cloneDamage, again written with literals rather than a
        /// reference.
        /// </summary>
        public const float cloneLevelDamage = 0.2f * 6f;
        public const float ringCloneHealth = 1f;
        /// <summary>
        /// Each numbered pair keeps its min below its max: 8 to 11, then 7 to 10, the second pair
        /// one lower at both ends.
        /// </summary>
        public const float gapMin1 = 8f;
        public const float gapMax1 = 11f;
        public const float gapMin2 = 7f;
        public const float gapMax2 = 10f;
        public const float damageMemory = 10f;
        public const float targetHold = 4f;
        /// <summary>
        /// A fraction between 0 and 1, unlike the time values around it.
        /// </summary>
        public const float targetSwitchShare = 0.6f;

        public const float basicReach = 9f;
        /// <summary>
        /// In each numbered pair the second value is the smaller: rests 1.6 then 1.3, chase delays
        /// 1.2 then 0.8.
        /// </summary>
        public const float basicRest1 = 1.6f;
        public const float basicRest2 = 1.3f;
        public const float patternRest = 1.5f;
        public const float levelHeight = 6f;
        /// <summary>
        /// Folds to 30 while scale is 2.5.
        /// </summary>
        public const float leapDistance = 12f * scale;
        public const float stuckTime = 3f;
        /// <summary>
        /// Folds to 1.2.
        /// </summary>
        public const float chaseDelay1 = 6f / 5f;
        public const float chaseDelay2 = 0.8f;
        public const float leapCooldown = 4f;
        public const float airSettle = 3f;

        /// <summary>
        /// The Below values in this class are all fractions between 0 and 1. In order they run 0.75
        /// (rasenShurikenBelow), 0.66 (squadsBelow and rendanBelow, equal), 0.5 (bijuuBelow), 0.33
        /// (skyBelow), 0.2 (bijuuForcedBelow) and 0.1 (talkBelow).
        /// </summary>
        public const float squadsBelow = 0.66f;
        public const float rendanBelow = 0.66f;
        public const float skyBelow = 0.33f;
        public const float bijuuBelow = 0.5f;
        /// <summary>
        /// Lower than bijuuBelow, 0.2 against 0.5.
        /// </summary>
        public const float bijuuForcedBelow = 0.2f;

        // Entrance -------------------------------------------------------
        public const float entranceHeight = 45f;
        public const float entranceFall = 0.9f;
        public const float entranceLandShare = 0.45f;
        public const float entranceRadius = 8f;
        /// <summary>
        /// Equal to each of the first three entries of comboDamages.
        /// </summary>
        public const float entranceDamage = 1.5f;
        public const float entranceForce = 2500f;
        public const float entranceSeal = 1f;

        // Basic combo ----------------------------------------------------
        public const float comboWindup = 0.65f;
        public const float comboTurn = 30f;
        public const float comboRecover = 0.9f;
        public const float comboRadius = 7f;
        public const float comboHalfAngle = 70f;
        /// <summary>
        /// Wider than comboHalfAngle; doubling each gives 190 against 140.
        /// </summary>
        public const float comboLastHalfAngle = 95f;

        public const float comboForce = 600f;
        /// <summary>
        /// Six times comboForce (3600 / 600).
        /// </summary>
        public const float comboLastForce = 3600f;
        public const float comboLastLift = 700f;

        // Catapult -------------------------------------------------------
        public const float leapMinTime = 0.8f;
        /// <summary>
        /// With leapMinTime this bounds a range of 0.8 to 2.6.
        /// </summary>
        public const float leapMaxTime = 2.6f;
        public const float leapSpeed = 30f;
        public const float leapRecover = 1f;
        public const float leapDamage = 2f;
        public const float leapRadius = 6f;
        public const float leapForce = 1600f;

        /// <summary>
        /// Cooldowns in this class range from 4 (leapCooldown) up to 45 (bijuuCooldown).
        /// </summary>
        public const float catapultCooldown = 14f;
        public const float catapultMinDistance = 16f;
        /// <summary>
        /// The catapult distance window is 16 to 55, and catapultMaxRun over catapultSpeed is 60 /
        /// 60 = 1.
        /// </summary>
        public const float catapultMaxDistance = 55f;
        public const float catapultWindup = 0.9f;
        public const float catapultSpeed = 60f;
        public const float catapultHop = 3f;
        public const float catapultMaxRun = 60f;
        public const float catapultRadius = 7f;
        public const float catapultDamage = 3.5f;
        public const float catapultForce = 2600f;
        public const float catapultLift = 900f;
        public const float catapultRest = 1.3f;

        // Clone Squads ---------------------------------------------------
        public const int armyClones = 4;
        public const int armyPerPlayer = 2;
        public const int armyRefill = 2;
        public const float armyCooldown = 30f;
        public const float armyEdge = 5f;
        public const float armyDrop = 14f;
        public const float armyShare = 0.5f;

        public const float shareFx = 0.25f;

        public const float exhaustedTime = 4f;
        public const float downTaken = 0.5f;

        // Sealed ---------------------------------------------------------
        public const float sealBonus = 0.5f;
        public const float sealShare = 0.06f;
        public const float sealedTime = 5f;
        public const float sealRadius = 2f;
        public const float sealAhead = 2.4f;
        public const float sealUp = 0.3f;

        // Kunai Squad ----------------------------------------------------
        public const float squadsCooldown = 40f;
        public const int squadClones = 3;
        /// <summary>
        /// volleys × kunaiPerVolley is 3 × 6 = 18 kunai, whose kunaiDamage totals 14.4.
        /// </summary>
        public const int volleys = 3;
        public const float volleyWarning = 1.5f;
        /// <summary>
        /// The gap of 2 is longer than the 1.5 warning.
        /// </summary>
        public const float volleyGap = 2f;
        public const float volleyRadius = 6f;
        public const int kunaiPerVolley = 6;
        public const float kunaiDamage = 0.8f;
        public const float kunaiRadius = 1.6f;
        public const float squadLinger = 1.5f;

        // Uzumaki Big Ball Rasengan -------------------------------------
        public const float bigCooldown = 25f;
        public const float bigMinDistance = 8f;
        /// <summary>
        /// The window is 8 to 40, and bigMaxRun over bigSpeed is 60 / 34, about 1.76.
        /// </summary>
        public const float bigMaxDistance = 40f;
        public const float bigFormTime = 1.5f;
        public const float bigBallRadius = 2f;
        public const float bigSpeed = 34f;
        public const float bigMaxRun = 60f;
        /// <summary>
        /// bigDrillTicks × bigDrillDamage is 4 × 1 = 4; adding bigBurstDamage 6 gives 10, while
        /// bigMissDamage alone is 5.
        /// </summary>
        public const int bigDrillTicks = 4;
        public const float bigDrillDamage = 1f;
        public const float bigDrillTime = 0.8f;
        public const float bigBurstDamage = 6f;
        public const float bigMissDamage = 5f;
        public const float bigBurstRadius = 10f;
        public const float bigBurstForce = 3000f;
        public const float bigBurstLift = 1500f;
        public const float bigRest = 1.6f;

        // Rendan ---------------------------------------------------------
        public const float rendanCooldown = 30f;
        public const float rendanRange = 30f;
        public const float rendanRadius = 6f;
        public const float rendanWindow = 2f;
        public const float rendanRest = 1.2f;
        /// <summary>
        /// rendanKicks × rendanKickGap is 4 × 0.3 = 1.2; the kicks sum to 4 damage, and the heel's
        /// 5 brings the total to 9.
        /// </summary>
        public const int rendanKicks = 4;
        public const float rendanKickGap = 0.3f;
        public const float rendanKickDamage = 1f;
        public const float rendanKickRise = 8f;
        public const float rendanHeelDamage = 5f;
        public const float rendanHeelRadius = 5f;
        public const float rendanHeelForce = 2500f;

        // Fuma ------------------------------------------------------------
        public const float fumaCooldown = 20f;
        public const float fumaMinDistance = 15f;
        public const float fumaDuration = 2.6f;
        public const float fumaRadius = 4f;
        public const float fumaScale = 4f;
        public const float fumaSwing = 0.35f;
        public const float fumaDamage = 3f;

        // Henge Fuma Shuriken ---------------------------------------------
        public const float hengeShare = 0.8f;
        public const float hengeWarning = 0.4f;
        public const float hengeDamage = 2.5f;
        public const float hengeRadius = 4f;
        public const float hengeForce = 2200f;

        // Seiyo Shuriken --------------------------------------------------
        public const float skyCooldown = 35f;
        public const float skyHeight = 40f;
        public const float skyRise = 1f;
        /// <summary>
        /// skyRise, skyForm and skyDive sum to 2.7.
        /// </summary>
        public const float skyForm = 1f;
        public const float skyDive = 0.7f;
        public const float skyLock = 0.8f;
        public const float skyRest = 1.8f;
        public const float skyOrbDiameter = 3f;
        public const float skyDamage = 7f;
        public const float skyRadius = 10f;
        public const float skyForce = 2600f;

        // Rasen Shuriken ------------------------------------------------
        public const float rasenShurikenCooldown = 32f;
        public const float rasenShurikenBelow = 0.75f;
        /// <summary>
        /// The window is 6 to 40, and rasenShurikenMaxRun over rasenShurikenSpeed is 45 / 36 =
        /// 1.25.
        /// </summary>
        public const float rasenShurikenMinDistance = 6f;
        public const float rasenShurikenMaxDistance = 40f;
        public const float rasenShurikenForm = 1.8f;
        public const float rasenShurikenHandScale = 1.3f;
        public const float rasenShurikenSpeed = 36f;
        public const float rasenShurikenMaxRun = 45f;
        public const float rasenShurikenWidth = 5f;
        public const float rasenShurikenRadius = 11f;
        public const float rasenShurikenDuration = 1.2f;
        /// <summary>
        /// rasenShurikenCuts × rasenShurikenCutDamage is 6 × 0.25 = 1.5; with the blast's 5 the
        /// total is 6.5.
        /// </summary>
        public const int rasenShurikenCuts = 6;
        public const float rasenShurikenCutDamage = 0.25f;
        public const float rasenShurikenPull = 6f;
        public const float rasenShurikenPullLift = 2f;
        public const float rasenShurikenBlastDamage = 5f;
        public const float rasenShurikenBlastForce = 3000f;
        public const float rasenShurikenBlastLift = 1200f;
        public const float rasenShurikenThrow = 10f;
        public const float rasenShurikenThrowTime = 0.45f;
        public const float rasenShurikenBacklash = 0.04f;
        public const float rasenShurikenRest = 2.2f;

        // Clone Rasengan -------------------------------------------------
        public const float cloneRasenganCooldown = 24f;
        /// <summary>
        /// Matches bigMaxDistance and rasenShurikenMaxDistance at 40.
        /// </summary>
        public const float cloneRasenganReach = 40f;
        public const float cloneRasenganWarning = 1.1f;
        public const float cloneRasenganGap = 0.45f;
        public const float cloneRasenganWidth = 3f;

        // Henge Fuma into Rasengan --------------------------------------
        public const float hengeFumaCooldown = 22f;
        public const float hengeFumaMinDistance = 16f;
        public const float hengeFumaWarning = 1.1f;
        public const float hengeFumaPast = 10f;
        /// <summary>
        /// hengeFumaMaxRun over hengeFumaSpeed is 55 / 45, about 1.22.
        /// </summary>
        public const float hengeFumaMaxRun = 55f;
        public const float hengeFumaWidth = 7f;
        public const float hengeFumaSpeed = 45f;
        public const float hengeFumaDamage = 3f;
        public const float hengeFumaRest = 1.2f;

        // Talk -----------------------------------------------------------
        public const float talkBelow = 0.1f;
        public const float talkRadius = 16f;
        public const float talkWarning = 1.6f;
        public const float talkDuration = 4f;
        public const float talkHold = 1f;
        public const float talkRefresh = 0.4f;

        public const float awakenKneel = 2.2f;
        /// <summary>
        /// awakenKneel and awakenRise sum to 4.8.
        /// </summary>
        public const float awakenRise = 2.6f;
        public const float awakenRadius = 15f;
        public const float awakenDamage = 3f;
        public const float awakenForce = 3200f;
        public const float awakenCocoonRadius = 2.5f;
        public const float awakenSpread = 16f;
        public const float awakenSpreadAngle = 35f;
        public const float awakenLeapDelay = 0.35f;
        public const float awakenLeapLongest = 3.2f;
        public const float awakenLanded = 1.2f;
        public const float phaseTwoBreath = 2.5f;
        public const float cloakRadius = 5f;
        public const float cloakTick = 1f;
        public const float cloakDamage = 0.3f;
        public const float puddleRadius = 6f;
        public const float puddleTime = 8f;
        public const float puddleDamagePerSecond = 1f;
        public const float armThickness = 2.2f;

        // Claw Swipe (one combo stroke) -----------------------------------
        public const float clawWindup = 0.55f;
        public const float clawDuration = 0.9f;
        /// <summary>
        /// Falls inside clawDuration, 0.33 against 0.9.
        /// </summary>
        public const float clawHit = 0.33f;
        public const float clawRecover = 0.6f;
        public const float clawDamage = 2.2f;
        public const float clawRadius = 12f;
        public const float clawHalfAngle = 70f;
        public const float clawForce = 1200f;

        // Infernal Claw Sweep (Kurama arm) --------------------------------
        public const float sweepCooldown = 12f;
        public const float sweepWarning = 1.2f;
        public const float sweepRadius = 30f;
        public const float sweepDamage = 3f;
        public const float sweepForce = 3600f;
        public const float sweepTime = 0.35f;

        // Tail Stump Slam (Kurama arm) ------------------------------------
        public const float slamCooldown = 10f;
        public const float slamWarning = 1.3f;
        public const float slamLength = 30f;
        public const float slamWidth = 4f;
        public const float slamDamage = 4f;
        public const float slamForce = 1200f;
        public const int slamPuddles = 3;
        public const float slamPuddleRadius = 3.5f;

        // Masked Fox Volley (Kurama) --------------------------------------
        public const float foxCooldown = 25f;
        public const float foxWarning = 1.3f;
        public const float foxRadius = 12f;
        public const float foxDamage = 5f;
        public const float foxRest = 1.5f;
        public const float foxForce = 2400f;
        public const float foxRoar = 0.8f;
        public const int foxVisits = 2;
        public const float foxSpeed = 90f;
        /// <summary>
        /// With foxMaxFlight this bounds a range of 1.1 to 2.
        /// </summary>
        public const float foxMinFlight = 1.1f;
        public const float foxMaxFlight = 2f;
        public const float foxStationSlack = 40f;

        // Tailed Beast Roar (Kurama) --------------------------------------
        public const float roarCooldown = 15f;
        public const float roarWarning = 1f;
        /// <summary>
        /// Three waves 0.75 apart are 1.5 from first to last, and roarReach over roarSpeed is 42 /
        /// 18, about 2.33.
        /// </summary>
        public const int roarWaves = 3;
        public const float roarGap = 0.75f;
        public const float roarSpeed = 18f;
        public const float roarReach = 42f;
        public const float roarDamage = 2f;
        public const float roarForce = 1400f;
        public const float roarRise = 10f;

        // Tailed Beast Hand (Kurama, distant) -----------------------------
        public const float handCooldown = 18f;
        /// <summary>
        /// The window is 10 to 35, and handMaxDistance over handSpeed is 35 / 120, about 0.29.
        /// </summary>
        public const float handMinDistance = 10f;
        public const float handMaxDistance = 35f;
        public const float handWarning = 1f;
        public const float handSpeed = 120f;
        public const float handDamage = 3f;
        public const float handThrow = 4200f;
        public const float handLift = 1800f;

        // Bijuu Dama -------------------------------------------------------
        public const float bijuuCooldown = 45f;
        public const float bijuuCharge = 3f;
        public const float bijuuFlight = 1.2f;
        /// <summary>
        /// Inner radius 18 pairs with bijuuDamage 7, outer radius 35 with bijuuOuterDamage 2.
        /// </summary>
        public const float bijuuRadius = 18f;
        public const float bijuuOuterRadius = 35f;
        public const float bijuuDamage = 7f;
        public const float bijuuOuterDamage = 2f;
        public const float bijuuBreak = 0.08f;
        public const float bijuuStun = 3f;
        public const float bijuuSelfDamage = 0.1f;
        public const float bijuuChargeRadius = 6f;
        public const float bijuuBallRadius = 4f;
        public const float bijuuForce = 4000f;

        // Death ------------------------------------------------------------
        public const float deathDown = 0.9f;
        public const float deathEnd = 0.8f;
        public const float deathKneel = 1.6f;
        public const float deathLeave = 1.2f;

        /// <summary>
        /// The three arrays are parallel, with four entries each, one per combo step, so an index
        /// must stay within 0 to 3 for all of them. Each comboHits value is below the matching
        /// comboDurations value.
        /// </summary>
        public static readonly float[] comboDurations = new float[] { 0.8f, 0.95f, 0.95f, 1.1f };
        public static readonly float[] comboHits = new float[] { 0.2f, 0.36f, 0.42f, 0.42f };
        /// <summary>
        /// The fourth step deals 3, double the others, and the four sum to 7.5.
        /// </summary>
        public static readonly float[] comboDamages = new float[] { 1.5f, 1.5f, 1.5f, 3f };
    }
}
