// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // Makes overlays; each is kept by the model it is added to.
    public static class TemporaryOverlayManager
    {
        public static TemporaryOverlayInstance AddOverlay(GameObject gameObject)
        {
            return new TemporaryOverlayInstance { gameObject = gameObject };
        }
    }
}
