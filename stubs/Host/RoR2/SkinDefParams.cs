// Stand-in for the game (Risk of Rain 2): not the real code. The parts of a skin, kept apart from the SkinDef.

namespace RoR2
{
    public class SkinDefParams : ScriptableObject
    {
        public MinionSkinReplacement[] minionSkinReplacements;
        public CharacterModel.RendererInfo[] rendererInfos;
        public GameObjectActivation[] gameObjectActivations;
        public MeshReplacement[] meshReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public CharacterModel.LightInfo[] lightReplacements;

        public struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
        }

        public struct MinionSkinReplacement
        {
            public GameObject minionBodyPrefab;
            public SkinDef minionSkin;
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct ProjectileGhostReplacement
        {
        }
    }
}
