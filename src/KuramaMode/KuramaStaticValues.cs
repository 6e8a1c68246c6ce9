using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {
    /// <summary>
    /// The texts in KuramaTokens read many of these, so changing a value here changes the shown
    /// numbers too.
    /// </summary>
    public static class KuramaStaticValues {
        public const float gaugeMax = 100f;
        public const float enterThreshold = 25f;
        public const float drainPerSecond = 5f;
        public const float formPower = 1.67f;
        public const float linkFormPower = 2.2f;
        public const float gaugePerProc = 0.5f;
        public const float gaugePerCloneProc = 0.25f;
        public const float gaugePerKill = 3f;
        public const float gaugePerEliteKill = 10f;
        public const float gaugePerBossKill = 25f;
        public const float exhaustedDuration = 6f;
        /// <summary>
        /// With 40% of the gauge left, the cloak lasts 40 × 0.2 = 8s. A full gauge gives 20s.
        /// </summary>
        public const float leftoverSharedPerPercent = 0.2f;   // gauge left when the mode turns off is shared as the cloak at 1s per 5% of the gauge
        public const float moveSpeedBonus = 0.30f;
        public const float regenPerSecond = 0.015f;
        public const float allyRegenPerSecond = 0.010f;
        public const float allyRegenRadius = 20f;
        public const float regenInterval = 0.5f;
        public const float cloneDamageFraction = 0.55f;
        public const float cloneHealthFraction = 0.7f;
        public const float cloneAttackSpeed = 0.4f;
        public const float cloneLifetimeSlow = 0.5f;
        public const int clonesOnEnter = 4;

        public const float enterDuration = 0.9f;
        public const float enterInvulnerability = 1f;
        public const float exitDuration = 0.35f;

        /* FLURRY tuning */
        public static readonly float[] comboDamageCoefficients = { 1.3f, 1.3f, 1.3f, 1.3f, 3f };   // the four-hit flurry, then the cloak's hand (a heavier blow)
        public static readonly float[] comboDurations = { 0.36f, 0.40f, 0.36f, 0.42f, 0.72f };    // clip lengths
        public const float comboLungeRange = 14f;
        public const float comboLungeAngle = 25f;
        public const float comboLungeStop = 1.6f;
        public const float comboLungeMax = 8f;

        /* AIR tuning */
        public static readonly float[] airDurations = { 0.32f, 0.46f, 0.36f };   // shoot / punch / smash
        public const float airDamageCoefficient = 1.5f;
        public const float airDuration = 0.4f;

        /* ORBS tuning */
        public const float orbsCooldown = 10f;
        public const int orbsMax = 5;
        public const float orbsDuration = 15f;
        public const float orbsInterval = 0.5f;
        /// <summary>
        /// 0.5 × 4 = 2s.
        /// </summary>
        public const float orbsPerEnemyInterval = orbsInterval * 4;
        public const float orbsRange = 25f;
        public const float orbDamageCoefficient = 3f;
        public const float orbRadius = 4f;
        public const float orbProcCoefficient = 0.5f;
        public const float orbsFirstDelay = 1f;                // a beat before the first one
        public const float orbReachTime = 0.12f;
        public const float orbFlightTime = 0.25f;
        public const float orbLearned = 1f;                  // per point learned
        public const float orbsGestureDuration = 0.30f;

        /* FLASH tuning */
        public const float flashCooldown = 5f;
        public const int flashCharges = 2;
        public const float flashDistance = 15f;
        public const float flashDamageCoefficient = 2.5f;
        public const float flashBumpWidth = 1.2f;            // how far off the path a body can sit to count as passed through
        public const float flashConeWidth = 3f;
        public const float flashConeSpread = 0.35f;          // extra width per meter traveled past it
        public const float flashConeBack = 3f;
        public const float flashConeHeight = 8f;
        public const int flashMaxHops = 8;
        public const float flashSpeed = 120f;
        public const float flashHopTime = 0.07f;
        public const float flashMaxHopTime = 0.14f;
        public const float flashStrikeTime = 0.1f;
        public const float flashEndTime = 0.15f;
        public const float flashStandOff = 1f;               // kept between where she lands and the body the blow was aimed at
        public const float flashHitRadius = 2.6f;

        /* BALL tuning (Rasenkyūgan) */
        public const float ballCooldown = 14f;
        public const float ballFormTime = 0.5f;              // the ball forms over this
        public const float ballPullTime = 3f;
        /// <summary>
        /// This is the search range for grabs. It is measured from her core.
        /// </summary>
        public const float ballPullRadius = 16f;
        public const float ballTickInterval = 0.5f;          // it grinds as it grows, this often
        public const float ballTickDamageCoefficient = 1f;   // per tick
        public const float ballGrindRadius = 6f;             // around the ball, small and weak
        /// <summary>
        /// This caps the victims held at once, not the total grabbed. A dead victim frees its slot.
        /// </summary>
        public const int ballMaxArms = 6;
        public const float ballGrabInterval = 0.18f;         // a new arm every so often (cap above)
        public const float ballArmReachTime = 0.15f;         // the arm flies out to the body; the hold starts where it lands
        public const float ballDragSpeed = 30f;              // they are dragged in, stunned, toward the ball
        /// <summary>
        /// This is measured from her feet, plus the victim's own radius.
        /// </summary>
        public const float ballHoldRadius = 3f;              // they hold at the ball's edge until it bursts
        public const float ballArmor = 100f;
        /// <summary>
        /// This is the base of the burst. Clones and points add to it: 9 + 1.2 per clone + 0.5 per
        /// point.
        /// </summary>
        public const float ballBurstDamageCoefficient = 9f;
        /// <summary>
        /// This is used both as the blast radius and as the scale of the blast effect.
        /// </summary>
        public const float ballBurstRadius = 10f;
        public const float ballPerClone = 1.2f;              // per clone alive at the moment of the release
        public const float ballPerLearned = 0.5f;            // per point learned
        public const float ballMoveSlow = 1f;
        public const float ballBurstDuration = 0.45f;
        public const float ballHeight = 2.6f;                // the ball's center this far above the body's core
        public const float ballSize = 1.6f;
    }
}
