// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string p0) { return default; }
    }
}
