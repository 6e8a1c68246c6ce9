// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public static class TeleportHelper
    {
        /// <summary>Moves a body so that its feet stand at `position`, through its motor when it has one.</summary>
        public static void TeleportBody(CharacterBody body, Vector3 position)
        {
            if (!body)
            {
                return;
            }
            Vector3 target = position + (body.transform.position - body.footPosition);
            if (body.characterMotor && body.characterMotor.Motor)
            {
                body.characterMotor.Motor.SetPosition(target, true);
            }
            body.transform.position = target;
        }
    }
}
