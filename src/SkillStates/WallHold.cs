/*
 * Turns gravity off on Grab and back on on Release by changing a motor's channeled anti-gravity
 * count by one. Hold sets velocity directly. Each Grab that returns true adds a count that only
 * Release removes.
 */
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;

internal static class WallHold
{
    public static bool Grab(CharacterMotor motor, Vector3 into)
    {
        // Near-zero directions (under 0.1 magnitude) are rejected before gravity is touched, so a
        // false return leaves nothing to release.
        if (!motor || into.sqrMagnitude < 0.01f) return false;
        SetGravity(motor, false);
        return true;
    }

    public static void Hold(CharacterMotor motor, Vector3 into)
    {
        motor.moveDirection = Vector3.zero;
        // into is not normalized, so its length scales the stick speed.
        motor.velocity = into * ShippudenMain.stickSpeed;
    }

    public static void Release(CharacterMotor motor)
    {
        if (motor) SetGravity(motor, true);
    }

    private static void SetGravity(CharacterMotor motor, bool on)
    {
        // The parameters are read, changed and assigned back through the property.
        var p = motor.gravityParameters;
        p.channeledAntiGravityGranterCount += on ? -1 : 1;
        motor.gravityParameters = p;
    }
}
