// Stand-in for the game (Risk of Rain 2): not the real code. A push handed to CharacterMotor.ApplyForceImpulse.

namespace RoR2
{
    public struct PhysForceInfo
    {
        public Vector3 force;
        /// <summary>The force is a velocity change, whatever the mass.</summary>
        public bool massIsOne { get; set; }
        /// <summary>The push does not raise the speed past the force along its direction.</summary>
        public bool doNotExceed;

        public static PhysForceInfo Create()
        {
            return new PhysForceInfo();
        }
    }
}
