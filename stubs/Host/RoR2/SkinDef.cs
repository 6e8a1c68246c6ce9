// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class SkinDef : ScriptableObject
    {
        public SkinDefParams skinDefParams;
        public SkinDef[] baseSkins;
        public Sprite icon;
        public UnlockableDef unlockableDef;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos;
        public GameObjectActivation[] gameObjectActivations;
        public MeshReplacement[] meshReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public string nameToken;
        public struct GameObjectActivation
        {
        }
        public struct MeshReplacement
        {
        }
        public struct ProjectileGhostReplacement
        {
        }
        public struct MinionSkinReplacement
        {
        }
    }
}
