/*
 * Tuning numbers for the boss's KCM and Link phases, grouped by attack. Everything is a
 * compile-time constant except the combo and link tables, which are static readonly arrays because
 * C# arrays cannot be const. The shown states read bijuuCharge, knockedTime and headSize; the
 * first two are compared against fixedAge or age, so they are in seconds.
 */
using RoR2;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    public static class NarutoBossKcmValues
    {
        /// <summary>
        /// As const values, these are copied into each site that reads them at compile time, so a
        /// change requires rebuilding the code that uses them.
        /// </summary>
        public const float kcmChance = 0.5f, kcmHealth = 0.6f, linkHealth = 0.8f;
        public const float kcmArmor = 5f, linkArmor = 10f;
        public const float kcmDamage = 0.15f, linkDamage = 0.25f;
        public const float kcmMoveSpeed = 0.25f, linkMoveSpeed = 0.17f;
        public const float gapMin = 7f, gapMax = 10f, basicRest = 1.4f;

        public const float kcmKneel = 1.8f, kcmFlare = 1.5f, kcmBurstRadius = 14f, kcmFlashDelay = 0.5f;
        public const float kcmFlashTime = 0.45f, kcmLanded = 1.1f;

        public const float cloakShare = 0.3f, cloakRegenDelay = 3f, cloakRegenTime = 1.5f;
        public const float withdrawnTime = 5f, withdrawnTaken = 0.5f;
        public const float windowPace = 2.5f;

        public const float relightWarning = 1f, relightRadius = 10f;
        public const float relightDamage = 3f, relightForce = 2600f, relightLift = 900f;
        public const float sparkEvery = 0.12f;

        /// <summary>
        /// Each of the four combo arrays has four entries. At index 3 they hold KcmCombo5, 1.1,
        /// 0.35 and 3.5. Every hit value is smaller than the duration at the same index, e.g. 0.45
        /// against 0.6.
        /// </summary>
        public static readonly string[] comboStates = { "KcmCombo1", "KcmCombo2", "KcmCombo4", "KcmCombo5" };
        public static readonly float[] comboDurations = { 0.6f, 0.65f, 0.8f, 1.1f };
        public static readonly float[] comboHits = { 0.45f, 0.56f, 0.4f, 0.35f };
        public static readonly float[] comboDamages = { 1.5f, 1.5f, 1.5f, 3.5f };
        public const float comboWindup = 0.6f, comboReach = 7f, comboHalfAngle = 65f, comboLastHalfAngle = 80f;
        public const float comboTurn = 30f, comboRecover = 0.9f, comboForce = 700f, comboLastForce = 2400f, comboLastLift = 1800f;

        public const float flashCooldown = 14f, flashWarning = 0.8f, flashNextWarning = 0.5f, flashTime = 0.2f;
        public const float flashPast = 10f, flashMaxRun = 60f, flashMinRun = 12f, flashHalfWidth = 1.5f;
        public const float flashDamage = 4f, flashForce = 2200f, flashLift = 700f, flashRest = 1.2f;
        public const int flashCount = 2, flashCountLow = 3;
        public const float flashLowBelow = 0.5f;

        public const float orbsCooldown = 22f, orbsGesture = 0.9f, orbsFirst = 0.6f, orbsInterval = 0.7f;
        public const float orbsWarning = 0.8f, orbsRadius = 4f, orbsDamage = 3f, orbsForce = 1400f, orbsSize = 2.4f;
        public const int orbsCount = 5;

        public const float clonesCooldown = 28f;
        public const int clonesCount = 2, clonesMax = 3;
        public const float clonesHealth = 0.04f, clonesSeal = 1.1f;

        public const float ballCooldown = 30f, ballFirstAfter = 12f;
        public const float ballHold = 3.2f, ballPullRadius = 30f;
        public const float ballPullSpeed = 7f, ballGrabEvery = 0.5f;
        public const int ballArms = 4;
        public const float ballHeight = 7f, ballSize = 4f, ballRadius = 10f;
        public const float ballDamage = 7f, ballForce = 3200f, ballLift = 1200f;
        public const float ballPerClone = 0.25f, ballRadiusPerClone = 2f;
        public const float ballRest = 1.4f;

        public const float linkGather = 2.4f;
        public const float linkBurstRadius = 12f, linkBurstDamage = 4f, linkBurstForce = 3000f, linkBurstLift = 900f;
        public const float linkAfter = 1.2f, linkWindup = 0.55f, linkLastWindup = 0.7f, linkReach = 8f;
        public const float linkHalfAngle = 70f, linkLastHalfAngle = 110f, linkForce = 800f, linkLastForce = 2600f, linkLastLift = 1200f;
        /// <summary>
        /// The link tables also have four entries each. The last entry carries the largest damage,
        /// 4.5 against 1.6, and the hit values of 0.3 to 0.35 all sit below their durations.
        /// </summary>
        public static readonly string[] linkStates = { "LinkCombo1", "LinkCombo2", "LinkCombo3", "LinkCombo5" };
        public static readonly float[] linkDurations = { 0.6f, 0.7f, 0.85f, 1.2f };
        public static readonly float[] linkHits = { 0.35f, 0.35f, 0.3f, 0.3f };
        public static readonly float[] linkDamages = { 1.6f, 1.6f, 1.6f, 4.5f };

        public const float headCooldown = 16f, headDuration = 4f, guardHalfAngle = 75f, headTick = 0.5f;
        public const float headShoveDamage = 1.5f, headShoveRadius = 6f, headShoveAhead = 6f, headShove = 1800f;
        public const float headOpen = 0.6f;
        public const float biteDamage = 6.5f, biteRadius = 8f, biteHalfAngle = 60f, biteForce = 2400f;

        /// <summary>
        /// headSize is written to LinkHeadLook.size when BossLinkBijuu starts.
        /// </summary>
        public const float headWalk = 0.45f, headSize = 2.4f;
        public const float miniCooldown = 12f, miniForm = 0.7f, miniFlight = 0.6f, miniGap = 0.8f, miniCollapse = 0.7f;
        public const int miniCount = 2;
        public const float miniPullRadius = 10f, miniPull = 9f, miniRadius = 8f;
        public const float miniDamage = 4.5f, miniForce = 2000f, miniLift = 900f, miniBallSize = 1.4f;

        /// <summary>
        /// BossLinkBijuu fires once fixedAge reaches bijuuCharge and grows its held ball to 3.33
        /// times over the same span of frame age, so changing this value changes both.
        /// </summary>
        public const float bijuuBelow = 0.66f, bijuuCooldown = 30f, bijuuCharge = 3f;
        public const float bijuuSpeed = 8f, bijuuMaxRun = 40f;
        public const float bijuuBallRadius = 3.2f, bijuuDragRadius = 4.5f, bijuuDragDamage = 1f, bijuuDragTick = 0.25f;
        public const float bijuuPushPerShare = 250f;
        public const float bijuuDomeRadius = 16f, bijuuDomeDamage = 8f, bijuuDomeForce = 3600f, bijuuDomeLift = 1500f;
        /// <summary>
        /// BossLinkKnocked stands the boss up at knockedTime and exits no earlier than 5.4 s; with
        /// 5, the boss spends 0.4 s rising before it returns to main.
        /// </summary>
        public const float bijuuSelfShare = 0.06f, knockedTime = 5f, bijuuHitRadius = 4f;
        public const float deathCloakOff = 0.8f;
    }
}
