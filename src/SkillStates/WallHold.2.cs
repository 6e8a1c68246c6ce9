using RoR2;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates
{
    // Holds a body on a wall: gravity off while held, pressed into the wall.
    internal static class WallHold
    {
        // Takes the grab. False without a motor or a wall direction.
        public static bool Grab(CharacterMotor motor, UnityEngine.Vector3 into)
        {
            if (!motor || into.sqrMagnitude < 0.01f) return false;

            // Adds one to the anti-gravity count; each grab needs exactly one Release.
            SetGravity(motor, false);
            return true;
        }

        // What the hold needs every frame: no walking off, and no velocity of
        // its own beyond the press into the wall.
        public static void Hold(CharacterMotor motor, UnityEngine.Vector3 into)
        {
            motor.moveDirection = UnityEngine.Vector3.zero;
            // Any velocity of its own is overwritten every tick by a 1 m/s push into the wall.
            motor.velocity = into * 1f;
        }

        public static void Release(CharacterMotor motor)
        {
            if (motor) SetGravity(motor, true);
        }

        static void SetGravity(CharacterMotor motor, bool on)
        {
            CharacterGravityParameters parameters = motor.gravityParameters;
            // Counted, not set, so other anti-gravity sources are kept.
            parameters.channeledAntiGravityGranterCount += on ? -1 : 1;
            motor.gravityParameters = parameters;
        }
    }
}
