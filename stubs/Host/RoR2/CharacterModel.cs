// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    // A body's model: which renderers it has, how many things hide it, and the overlays on it. Nothing is drawn.
    public class CharacterModel : MonoBehaviour
    {
        public CharacterBody body;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        // Above zero the model is hidden.
        public int invisibilityCount;
        public readonly List<TemporaryOverlayInstance> temporaryOverlays = new List<TemporaryOverlayInstance>();

        [Serializable]
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public bool ignoreOverlays;
        }

        public struct LightInfo
        {
        }

        private void Awake()
        {
            if (!body)
                body = GetComponentInParent<CharacterBody>();
        }
    }
}
