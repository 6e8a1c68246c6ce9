// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public static class TeleportHelper
    {
        /// <summary>Moves a body so that its feet stand at `position`. A body's motor keeps no position of its own
        /// here (KinematicCharacterMotor.SetPosition moves the body's transform), so the transform is set.</summary>
        public static void TeleportBody(CharacterBody body, Vector3 position)
        {
            if (!body)
            {
                return;
            }
            body.transform.position = position + (body.transform.position - body.footPosition);
        }
    }
}
