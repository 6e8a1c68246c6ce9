// Stand-in for the game (Risk of Rain 2): not the real code. The game's assets by resource path: the host's own
// art, a blank object named after the path's last part.

namespace RoR2
{
    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string p0) where T : Object { return Resources.Load<T>(p0); }
    }
}
