// Stand-in for the game (Risk of Rain 2): not the real code. A skin of a character model: the materials of its
// renderers, the meshes they show and the parts it turns on or off. Its parts are named by their path under
// rootObject, so it can be put on any copy of that model.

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

        // What Bake took from the fields: the parts by path under rootObject.
        private sealed class Baked
        {
            public readonly List<(string path, CharacterModel.RendererInfo info)> renderers = new List<(string, CharacterModel.RendererInfo)>();
            public readonly List<(string path, bool active)> activations = new List<(string, bool)>();
            public readonly List<(string path, Mesh mesh)> meshes = new List<(string, Mesh)>();
        }

        private Baked baked;

        private void Awake()
        {
            On.RoR2.SkinDef.CallAwake(this, self => self.Bake());
        }

        /// <summary>Puts the skin on a copy of its model: base skins first, then its own parts.</summary>
        public void Apply(GameObject modelObject)
        {
            if (!modelObject)
                return;
            if (baked == null)
                Bake();
            foreach (SkinDef baseSkin in baseSkins ?? Array.Empty<SkinDef>())
                if (baseSkin)
                    baseSkin.Apply(modelObject);

            Transform root = modelObject.transform;
            var infos = new List<CharacterModel.RendererInfo>();
            foreach ((string path, CharacterModel.RendererInfo info) in baked.renderers)
            {
                Transform part = Find(root, path);
                Renderer renderer = part ? part.GetComponent<Renderer>() : null;
                if (!renderer)
                    continue;
                renderer.sharedMaterial = info.defaultMaterial;
                CharacterModel.RendererInfo copy = info;
                copy.renderer = renderer;
                infos.Add(copy);
            }
            CharacterModel model = modelObject.GetComponent<CharacterModel>();
            if (model && infos.Count > 0)
                model.baseRendererInfos = infos.ToArray();

            foreach ((string path, bool active) in baked.activations)
            {
                Transform part = Find(root, path);
                if (part)
                    part.gameObject.SetActive(active);
            }

            foreach ((string path, Mesh mesh) in baked.meshes)
            {
                Transform part = Find(root, path);
                SkinnedMeshRenderer skinned = part ? part.GetComponent<SkinnedMeshRenderer>() : null;
                MeshFilter filter = part ? part.GetComponent<MeshFilter>() : null;
                if (skinned)
                    skinned.sharedMesh = mesh;
                else if (filter)
                    filter.sharedMesh = mesh;
            }
        }

        // Reads the parts from skinDefParams, where the content puts them (the skin's own arrays stay empty).
        private void Bake()
        {
            if (!rootObject)
                return;
            baked = new Baked();
            Transform root = rootObject.transform;
            foreach (CharacterModel.RendererInfo info in skinDefParams.rendererInfos ?? Array.Empty<CharacterModel.RendererInfo>())
                if (info.renderer)
                    baked.renderers.Add((PathOf(root, info.renderer.transform), info));
            foreach (SkinDefParams.GameObjectActivation activation in skinDefParams.gameObjectActivations ?? Array.Empty<SkinDefParams.GameObjectActivation>())
                if (activation.gameObject)
                    baked.activations.Add((PathOf(root, activation.gameObject.transform), activation.shouldActivate));
            foreach (SkinDefParams.MeshReplacement replacement in skinDefParams.meshReplacements ?? Array.Empty<SkinDefParams.MeshReplacement>())
                if (replacement.renderer)
                    baked.meshes.Add((PathOf(root, replacement.renderer.transform), replacement.mesh));
        }

        // "a/b/c" from root down to part; "" for root itself.
        private static string PathOf(Transform root, Transform part)
        {
            var names = new List<string>();
            for (Transform t = part; t && t != root; t = t.parent)
                names.Insert(0, t.name);
            return string.Join("/", names);
        }

        private static Transform Find(Transform root, string path)
        {
            return path.Length == 0 ? root : root.Find(path);
        }
    }
}
