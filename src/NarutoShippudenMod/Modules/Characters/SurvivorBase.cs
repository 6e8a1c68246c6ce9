using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Modules.Characters
{
    /// <summary>
    /// A survivor built from the mod's asset bundle. Initialize (called once by the plug-in) runs
    /// InitializeCharacter: the base loads the bundle, builds the body around the bundle's model,
    /// its CharacterModel and the lobby display, and adds the body and its SurvivorDef to the
    /// content. The subclass then adds its state machines, skills, skins and master itself.
    /// </summary>
    public abstract class SurvivorBase<T> where T : SurvivorBase<T>
    {
        public abstract string assetBundleName { get; }
        public abstract string bodyName { get; }
        public abstract string masterName { get; }
        public abstract string modelPrefabName { get; }
        public abstract string displayPrefabName { get; }
        /// <summary>The tokens' prefix: …NAME, …DESCRIPTION, …OUTRO_FLAVOR, …OUTRO_FAILURE.</summary>
        public abstract string survivorTokenPrefix { get; }

        public abstract BodyInfo bodyInfo { get; }
        public abstract CustomRendererInfo[] customRendererInfos { get; }
        public abstract UnlockableDef characterUnlockableDef { get; }
        public abstract ItemDisplaysBase itemDisplays { get; }

        // Set by InitializeCharacter.
        public abstract AssetBundle assetBundle { get; protected set; }
        public abstract GameObject bodyPrefab { get; protected set; }
        public abstract CharacterBody prefabCharacterBody { get; protected set; }
        public abstract GameObject characterModelObject { get; protected set; }
        public abstract CharacterModel prefabCharacterModel { get; protected set; }
        /// <summary>Null when the bundle has no display model.</summary>
        public abstract GameObject displayPrefab { get; protected set; }

        public void Initialize()
        {
            InitializeCharacter();
        }

        public virtual void InitializeCharacter()
        {
            assetBundle = Asset.LoadAssetBundle(assetBundleName);

            // Read once: each read of these loads from the bundle again.
            BodyInfo info = bodyInfo;
            CustomRendererInfo[] rendererInfos = customRendererInfos;

            GameObject modelAsset = assetBundle.LoadAsset<GameObject>(modelPrefabName);
            if (!modelAsset)
            {
                Log.ErrorAssetBundle(modelPrefabName, assetBundle.name);
            }
            bodyPrefab = Prefabs.CreateBodyPrefab(modelAsset, info);
            prefabCharacterBody = bodyPrefab.GetComponent<CharacterBody>();
            characterModelObject = bodyPrefab.GetComponent<ModelLocator>().modelTransform.gameObject;
            prefabCharacterModel = Prefabs.SetupCharacterModel(characterModelObject, rendererInfos, prefabCharacterBody);

            GameObject displayAsset = assetBundle.LoadAsset<GameObject>(displayPrefabName);
            displayPrefab = displayAsset ? Prefabs.CreateDisplayPrefab(displayAsset, rendererInfos) : null;

            Content.AddCharacterBodyPrefab(bodyPrefab);
            Content.AddSurvivorDef(CreateSurvivorDef(info));
        }

        private SurvivorDef CreateSurvivorDef(BodyInfo info)
        {
            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.name = bodyName.Replace("Body", "");
            survivorDef.cachedName = survivorDef.name;
            survivorDef.bodyPrefab = bodyPrefab;
            survivorDef.displayPrefab = displayPrefab;
            survivorDef.primaryColor = info.bodyColor;
            survivorDef.desiredSortPosition = info.sortPosition;
            survivorDef.unlockableDef = characterUnlockableDef;

            survivorDef.displayNameToken = survivorTokenPrefix + "NAME";
            survivorDef.descriptionToken = survivorTokenPrefix + "DESCRIPTION";
            survivorDef.outroFlavorToken = survivorTokenPrefix + "OUTRO_FLAVOR";
            survivorDef.mainEndingEscapeFailureFlavorToken = survivorTokenPrefix + "OUTRO_FAILURE";
            return survivorDef;
        }

        public abstract void InitializeEntityStateMachines();
        public abstract void InitializeSkills();
        public abstract void InitializeSkins();
        public abstract void InitializeCharacterMaster();
    }
}
