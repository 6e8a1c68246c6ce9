/*
 * Holds the tuning constants for the Four-Tails form and its skills, in groups: gauge, chakra
 * gain, stat bonuses, cloak, entering and leaving the form, residue, arms, hand and hook, leap,
 * and roar. The skill states read them directly, and FourTailsTokens formats them into the
 * description text, so a change here alters both the behaviour and the displayed numbers.
 * Fractional values such as moveSpeedBonus are shown as percentages, and damage coefficients are
 * multiplied by the damage stat.
 */
using RoR2;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    public static class FourTailsStaticValues
    {
        /// <summary>
        /// enterThreshold is shown in the description as the percentage needed to transform.
        /// </summary>
        public const float gaugeMax = 100f;
        public const float enterThreshold = 25f;
        public const float drainPerSecond = 5f;

        public const float chakraPerHealthPercent = 1f;
        public const float chakraPerCloneBeaten = 3f;
        public const float chakraPerKill = 3f;
        public const float chakraPerEliteKill = 10f;
        public const float chakraPerBossKill = 25f;
        public const float leftoverLearnedPerPercent = 0.5f;

        /// <summary>
        /// Shown as +25% speed, so it is a fraction rather than a percent.
        /// </summary>
        public const float moveSpeedBonus = 0.25f;
        public const float armorBonus = 60f;
        public const float modelScale = 1.1f;

        public const float cloakRadius = 4f;
        public const float cloakTickInterval = 0.5f;
        public const float cloakDamageCoefficient = 0.6f;
        public const float cloakProcCoefficient = 0.25f;
        /// <summary>
        /// Shown through Percent as 1.5% of health a second.
        /// </summary>
        public const float cloakSelfBurn = 0.015f;
        public const float cloakBurnFloor = 0.1f;

        /// <summary>
        /// Shown as 15% of damage healed.
        /// </summary>
        public const float lifeSteal = 0.15f;

        public const float enterDuration = 0.6f;
        public const float enterBurstTime = 0.5f;
        public const float enterRadius = 10f;
        public const float enterDamageCoefficient = 3f;
        public const float enterForce = 2000f;
        public const float enterInvulnerability = 0.7f;

        public const float exitDuration = 0.4f;
        public const float cocoonRadius = 2.5f;
        public const float revertCocoonRadius = 1.6f;
        public const float cocoonLift = 0.15f;
        public const float revertCocoonHold = 0.12f;

        public const float residueShare = 1f;
        public const float residueMax = 25f;
        public const float residueMin = 2f;
        public const float residueBurnShare = 1f;
        /// <summary>
        /// Shown as +50%, because the description prints this value × 100 − 100.
        /// </summary>
        public const float residueRasenganDamage = 1.5f;
        public const float residueRasenganRadius = 1.3f;
        public const float residueAttackSpeed = 0.2f;

        public const float armReach = 6.4f;
        public const float armSlamRadius = 3f;
        public const float armSlamDistance = 4f;
        /// <summary>
        /// The descriptions read indices 0 to 2, so this array needs at least three entries.
        /// </summary>
        public static readonly float[] armDamageCoefficients = { 2.2f, 2.2f, 3f };
        public static readonly float[] armDurations = { 0.45f, 0.45f, 0.6f };
        public const float airArmDamageCoefficient = 2.2f;
        public const float airArmDuration = 0.45f;
        public const float diveAimAngle = 35f;
        public const float diveDamageCoefficient = 3f;
        public const float diveRadius = 5f;
        public const float diveSpeed = 42f;
        public const float diveMaxDuration = 2.5f;

        public const float handCooldown = 5f;
        public const float handRange = 35f;
        public const float handSpeed = 160f;
        public const float handAimAngle = 12f;
        public const float hookMinWorldDistance = 6f;
        public const float handThrowTime = 0.18f;
        public const float handPullDuration = 0.25f;
        public const float handSlamDistance = 3f;
        public const float handDamageCoefficient = 6f;
        public const float handSlamRadius = 3.5f;

        public const float hookSpeed = 55f;
        public const float hookMaxDuration = 0.9f;
        public const float hookStop = 2.5f;

        public const float leapCooldown = 5f;
        /// <summary>
        /// CraterLeap uses this as the search distance, as the raycast length and as the distance
        /// that gives the longest flight time.
        /// </summary>
        public const float leapRange = 35f;
        public const float leapAimAngle = 10f;
        public const float leapMinDistance = 8f;
        /// <summary>
        /// Bounds of the leap's flight time, interpolated by distance over leapRange.
        /// </summary>
        public const float leapMinTime = 0.45f;
        public const float leapMaxTime = 0.9f;
        /// <summary>
        /// Arc peak height is leapArcBase plus leapArcPerMeter per metre of leap distance.
        /// </summary>
        public const float leapArcBase = 3f;
        public const float leapArcPerMeter = 0.18f;
        public const float leapMaxDuration = 2f;
        public const float leapDamageCoefficient = 7f;
        /// <summary>
        /// Used both as the blast radius and as the size of the landing marker.
        /// </summary>
        public const float leapRadius = 9f;
        public const float leapForce = 1800f;

        public const float roarCooldown = 10f;
        /// <summary>
        /// Also sets the invincibility time and the point at which the roar ends by itself.
        /// </summary>
        public const float roarDuration = 1f;
        /// <summary>
        /// Fractions of roarDuration, checked in order, so they must ascend; the length sets the
        /// wave count, and the last entry makes the pushing wave. The descriptions state 3 waves as
        /// fixed text.
        /// </summary>
        public static readonly float[] roarWaveTimes = { 0.34f, 0.59f, 0.78f };
        public const float roarDamageCoefficient = 3f;
        public const float roarProcCoefficient = 0.75f;
        public const float roarRadius = 13f;
        public const float roarLastForce = 2200f;
    }
}
