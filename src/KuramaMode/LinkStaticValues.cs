/*
 * Holds the tuning numbers for the link mode and its four moves. LinkBijuuFire reads the quick
 * damage and the fire duration. LinkTokens builds the player-facing descriptions from many of
 * these values, so changing one here changes both behavior and text.
 */
using UnityEngine;
namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {
  /// <summary>
  /// Where the descriptions print these values, durations appear with s and radii and distances
  /// with m.
  /// </summary>
  public static class LinkStaticValues {
    // ===== the form itself =====
    public const int linkLevel = 20;
    // the cloak reaches allies within this radius
    public const float allyCloakRadius = 25f;
    /// <summary>
    /// Printed in the link description as +30 armor for cloaked allies.
    /// </summary>
    public const float allyCloakArmor = 30f;
    /// <summary>
    /// Printed with "0.#" as the percent of health regenerated each second, so 1 reads as 1%.
    /// </summary>
    public const float allyCloakLinger = 1f;
    public const float linkArmor = 20f;
    public const float enterDuration = 0.9f;
    // ===== mode combo =====
    // agile: it closes in on the target
    public const float comboLungeRange = 16f;
    public const float comboLungeAngle = 25f;
    public const float comboLungeStop = 1.8f;
    public const float comboLungeMax = 9f;
    public const float airDamageCoefficient = 1.8f;
    public const float crushReach = 4.5f;
    public const float crushRadius = 5f;
    public const float crushStun = 1.0f;
    // ===== mini tailed beast ball =====
    public const float miniCooldown = 4f;
    /// <summary>
    /// Printed as the number of charges, here 2.
    /// </summary>
    public const int miniCharges = 2;
    public const float miniGestureDuration = 0.25f;
    public const float miniFormDuration = 0.22f;
    public const float miniDashSpeed = 42f;
    /// <summary>
    /// Printed as the rush distance in the mini description.
    /// </summary>
    public const float miniDashDistance = 15f;
    public const float miniContactRadius = 1.5f;
    public const float miniThrustReach = 1.3f;
    public const float miniStrikeDuration = 0.42f;
    public const float miniStrikeFreeze = 0.07f;
    public const float miniHeldRadius = 0.32f;
    public const float miniSpeed = 75f;
    public const float miniRange = 70f;
    public const float miniBallRadius = 0.45f;
    // gathers everything into itself before it bursts
    public const float miniImplodeTime = 0.5f;
    public const float miniPullRadius = 10f;
    public const float miniPullSpeed = 18f;
    public const float miniBlastRadius = 8f;
    public const float miniBlastGrowTime = 0.3f;
    /// <summary>
    /// Prints as 500% burst damage, next to the 10 m pull and the 8 m blast.
    /// </summary>
    public const float miniDamageCoefficient = 5f;
    public const float miniProcCoefficient = 1f;
    public const float miniContactDamageCoefficient = 1f;
    public const float miniPushSpeed = 14f;
    public const float miniPushTime = 0.22f;
    public const float miniRecoilStart = 0.1f;
    public const float miniRecoilSpeed = 13f;
    public const float miniRecoilUp = 7f;
    public const float miniRecoilDuration = 0.55f;
    public const float miniStuckImplodeTime = 0.7f;
    // ===== the head: Kurama's head covers the whole body =====
    public const float headCooldown = 8f;
    /// <summary>
    /// Printed with one decimal, so the head covers for 1.5 s.
    /// </summary>
    public const float headDuration = 1.5f;
    public const float headAppearTime = 0.2f;
    public const float skullLength = 3.7f;
    public const float headAhead = 0.35f;
    public const float headBottom = -0.1f;
    /// <summary>
    /// Printed as 0.3 s between the head's shove hits, each worth headTickDamageCoefficient, which
    /// prints as 100%.
    /// </summary>
    public const float headTickInterval = 0.3f;
    public const float headTickDamageCoefficient = 1f;
    public const float headShoveAhead = 4f;
    public const float headShoveRadius = 4.5f;
    public const float headShove = 2200f;
    public const float biteTime = 0.25f;
    /// <summary>
    /// Prints as 400% for the closing bite.
    /// </summary>
    public const float biteDamageCoefficient = 4f;
    public const float biteRadius = 4f;
    public const float biteStun = 1.5f;
    public const float headWalkSpeed = 0.5f;
    public const float jawOpen = 32f;
    public const float headVanishTime = 0.25f;
    public const float headCameraDistance = 22f;
    public const float headCameraHeight = 1.5f;
    public const float headCameraPivot = 3.2f;
    public const float headFade = 0.7f;
    // ===== the tailed beast ball: taken in the mouth =====
    public const float bijuuCooldown = 12f;
    public const float bijuuDamageTaken = 0.5f;
    public const float bijuuMinCharge = 0.25f;
    /// <summary>
    /// Printed, rounded to a whole second, as the full charge time.
    /// </summary>
    public const float bijuuFullCharge = 2f;
    public const float bijuuMaxHold = 3f;
    public const float bijuuWalkSpeed = 0.03f;
    public const float bijuuQuickSpeed = 90f;
    public const float bijuuChargedSpeed = 45f;
    public const float bijuuRange = 90f;
    public const float bijuuQuickRadius = 0.6f;
    public const float bijuuChargedRadius = 2.2f;
    /// <summary>
    /// LinkBijuuFire multiplies damageStat by this for the quick throw. It prints as 800%.
    /// </summary>
    public const float bijuuQuickDamageCoefficient = 8f;
    public const float bijuuQuickBlastRadius = 7f;
    /// <summary>
    /// Prints as 2500% for the charged burst, with bijuuChargedBlastRadius printed as 18 m.
    /// </summary>
    public const float bijuuChargedDamageCoefficient = 25f;
    public const float bijuuChargedBlastRadius = 18f;
    public const float bijuuDragRadius = 5f;
    public const float bijuuDragInterval = 0.25f;
    public const float bijuuDragDamageCoefficient = 1f;
    // the throw reads as one strike
    public const float bijuuFireDuration = 0.45f;
    public const float bijuuMouthAhead = 2.6f;
    public const float bijuuMouthHeight = 2.4f;
    public const float bijuuHeadAhead = 0.35f;
    public const float bijuuHeadBottom = -0.1f;
    public const float bijuuJawOpen = 40f;
    public const float bijuuHeldRadius = 0.35f;
    public const float bijuuHeldFullRadius = 1.3f;
    public const float bijuuForce = 3000f;
    // ===== the custom combo the mode replaces =====
    public const float comboWindow = 1f;
    public const float comboFireTime = 0.3f;
    // four blows and the arms
    public static readonly float[] comboDamageCoefficients = { 1.6f, 1.6f, 1.6f, 1.6f, 4.0f };
    /// <summary>
    /// Five entries, the same count as the damage coefficients.
    /// </summary>
    public static readonly float[] comboDurations = { 0.38f, 0.42f, 0.40f, 0.45f, 0.75f };
    public static readonly float[] airDurations = { 0.32f, 0.46f, 0.42f };
    public static readonly Vector3 headModelRotation = new Vector3(0, 0, 0);
    public static readonly Vector3 jawAxis = new Vector3(1, 0, 0);
  }
}
