// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class CharacterModel : MonoBehaviour
    {
        public RendererInfo[] baseRendererInfos;
        public CharacterBody body;
        public int invisibilityCount;
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public bool ignoreOverlays;
        }
        public struct LightInfo
        {
        }
    }
}
