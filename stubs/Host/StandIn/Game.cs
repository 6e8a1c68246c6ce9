// Stand-in for the host: what the game does around the plug-in, for the example and the tests to call: the mod
// loader's wake-up, the content load, the run and its stages, the local player and the other bodies, input,
// the console, the teleporter event and the other game events that achievements wait on.

using System.Reflection;
using BepInEx;
using R2API;
using R2API.Utils;

namespace StandIn
{
    public static class Game
    {
        private static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>();
        // body name -> the loadout chosen for it: skill row -> variant, and the skin.
        private static readonly Dictionary<string, Dictionary<int, int>> chosenVariants = new Dictionary<string, Dictionary<int, int>>();
        private static readonly Dictionary<string, int> chosenSkins = new Dictionary<string, int>();

        /// <summary>The player at this machine; its profile keeps what it has unlocked and its loadout (a fresh one after Engine.Reset).</summary>
        public static LocalUser localUser { get; private set; } = new LocalUser();

        static Game()
        {
            // Each frame the local user looks at the body it plays; a reset starts a new user, with the first loadout.
            Engine.frameStarting += () => localUser.RefreshBody();
            Engine.resetDone += () =>
            {
                AchievementManager.Uninstall(localUser);
                localUser = new LocalUser();
                chosenVariants.Clear();
                chosenSkins.Clear();
            };
        }

        /// <summary>Wakes the assembly's [BepInPlugin] class as the mod loader does: a component on a new object.</summary>
        public static BaseUnityPlugin LoadPlugin(Assembly assembly)
        {
            Type type = assembly.GetTypes().First(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && t.GetCustomAttribute<BepInPlugin>() != null);
            return (BaseUnityPlugin)new GameObject(type.GetCustomAttribute<BepInPlugin>().GUID).AddComponent(type);
        }

        /// <summary>The game takes the registered content: catalogs, tokens, console commands, then RoR2Application.onLoad.</summary>
        public static void LoadContent()
        {
            Language.SetTexts(LanguageAPI.texts);
            BodyCatalog.SetBodyPrefabs(ContentAddition.bodies);
            SurvivorCatalog.SetSurvivorDefs(ContentAddition.survivorDefs);
            MasterCatalog.SetMasterPrefabs(ContentAddition.masters.ToArray());
            BuffCatalog.SetBuffDefs(ContentAddition.buffDefs.ToArray());
            ItemCatalog.SetItemDefs(ContentAddition.itemDefs.ToArray());
            EntityStateCatalog.SetStateTypes(ContentAddition.entityStates.ToArray());
            EffectCatalog.SetEffectPrefabs(ContentAddition.effects.ToArray());
            NetworkSoundEventCatalog.SetNetworkSoundEventDefs(ContentAddition.networkSoundEventDefs.ToArray());
            AchievementManager.CollectAchievementDefs();
            RegisterCommands();
            StartManagers();
            RoR2Application.onLoad?.Invoke();
        }

        public static Run StartRun(float difficultyCoefficient = 1f)
        {
            StartManagers();
            if (Run.instance)
                EndRun(false);
            var user = new GameObject("NetworkUser").AddComponent<NetworkUser>();
            user.localUser = localUser;
            user.isLocalPlayer = true;
            localUser.currentNetworkUser = user;

            Run run = new GameObject("Run").AddComponent<Run>();
            run.Begin(difficultyCoefficient);
            AchievementManager.Install(localUser);
            return run;
        }

        /// <summary>A new stage of the run (the last one goes), with its floor: a world-layer box whose top is at y = 0.</summary>
        public static Stage StartStage()
        {
            if (Stage.instance)
                Object.DestroyImmediate(Stage.instance.gameObject);
            Stage stage = new GameObject("Stage").AddComponent<Stage>();
            var floor = new GameObject("Floor");
            floor.layer = LayerIndex.world.intVal;
            floor.transform.SetParent(stage.transform, false);
            BoxCollider box = floor.AddComponent<BoxCollider>();
            box.size = new Vector3(4000f, 10f, 4000f);
            box.center = new Vector3(0f, -5f, 0f);
            stage.Begin();
            return stage;
        }

        /// <summary>
        /// Spawns a body of the catalog for the local player: a master with the player's input (the run's master
        /// again if the player has one: its old body goes), the chosen skills and skin (those unlocked), and a HUD.
        /// </summary>
        public static CharacterBody SpawnPlayer(string bodyName, Vector3 position)
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
            if (!bodyPrefab)
                throw new ArgumentException("no body named " + bodyName + " in the catalog");

            NetworkUser user = localUser.currentNetworkUser;
            CharacterMaster master = user ? user.master : null;
            if (master)
            {
                if (master.GetBody())
                    Object.DestroyImmediate(master.GetBody().gameObject);
                master.bodyPrefab = bodyPrefab;
            }
            else
            {
                master = NewMaster("PlayerMaster", bodyPrefab, TeamIndex.Player, o =>
                {
                    o.AddComponent<PlayerCharacterMasterController>();
                    o.AddComponent<Player>();
                });
                master.GetComponent<PlayerCharacterMasterController>().networkUser = user;
                if (user)
                    user.master = master;
            }

            CharacterBody body = master.SpawnBody(position, Quaternion.identity);
            ApplyLoadout(body, bodyName);
            MakeHud();
            localUser.RefreshBody();
            return body;
        }

        /// <summary>Chooses a skill row's variant for the body (rows in the order of its GenericSkills); kept only when unlocked.</summary>
        public static void Choose(string bodyName, int familyIndex, int variantIndex)
        {
            if (!chosenVariants.TryGetValue(bodyName, out Dictionary<int, int> rows))
                chosenVariants[bodyName] = rows = new Dictionary<int, int>();
            rows[familyIndex] = variantIndex;
        }

        /// <summary>Chooses the body's skin (index in its model's ModelSkinController); kept only when unlocked.</summary>
        public static void ChooseSkin(string bodyName, int skinIndex)
        {
            chosenSkins[bodyName] = skinIndex;
        }

        /// <summary>Unlocks something in the local user's profile, as an achievement would.</summary>
        public static void Unlock(string unlockableName)
        {
            localUser.userProfile.GrantUnlockable(unlockableName);
        }

        /// <summary>A body of the monster team with this much health: a copy of the catalog's master for that body, as a spawn
        /// card names it, or a plain body of that name with a bare master of its own when the catalog has none.</summary>
        public static CharacterBody SpawnMonster(float health, Vector3 position, string bodyName = "MonsterBody")
        {
            GameObject bodyPrefab = BuiltBody(bodyName);
            GameObject masterPrefab = Array.Find(MasterCatalog.masterPrefabs, m => m.GetComponent<CharacterMaster>().bodyPrefab == bodyPrefab);
            CharacterMaster master = masterPrefab ? Object.Instantiate(masterPrefab).GetComponent<CharacterMaster>() : NewMaster(bodyName + "Master", bodyPrefab, TeamIndex.Monster, null);
            CharacterBody body = master.SpawnBody(position, Quaternion.identity);
            body.baseMaxHealth = health;
            body.levelMaxHealth = 0f;
            body.RecalculateStats();
            body.healthComponent.health = body.healthComponent.fullHealth;
            return body;
        }

        /// <summary>A plain survivor body of another name on the player team (a partner for the bonds).</summary>
        public static CharacterBody SpawnAlly(string bodyName, Vector3 position)
        {
            return NewMaster(bodyName + "Master", BuiltBody(bodyName), TeamIndex.Player, null).SpawnBody(position, Quaternion.identity);
        }

        /// <summary>A wall of the stage's level: a world-layer slab 20 m wide, 1 m thick and this high, standing on the
        /// floor with its near face at the position, across the way the rotation faces.</summary>
        public static GameObject PlaceWall(Vector3 position, Quaternion facing, float height)
        {
            var wall = new GameObject("Wall");
            wall.layer = LayerIndex.world.intVal;
            wall.transform.position = position + facing * Vector3.forward * 0.5f;
            wall.transform.rotation = facing;
            if (Stage.instance)
                wall.transform.SetParent(Stage.instance.transform, true);
            BoxCollider box = wall.AddComponent<BoxCollider>();
            box.size = new Vector3(20f, height, 1f);
            box.center = new Vector3(0f, height * 0.5f, 0f);
            return wall;
        }

        /// <summary>Holds or releases a key on a player's body: primary, secondary, utility, special, jump, sprint, or
        /// forward, back, left, right to walk.</summary>
        public static void Hold(CharacterBody body, string key, bool down)
        {
            PlayerOf(body).Hold(key, down);
        }

        /// <summary>Points a player's aim: yaw and pitch in degrees (pitch below zero looks down).</summary>
        public static void Aim(CharacterBody body, float yaw, float pitch)
        {
            PlayerOf(body).Aim(yaw, pitch);
        }

        /// <summary>Types a line into the game's console: a command name and its words.</summary>
        public static void Command(string line)
        {
            Record.Add("console", line);
            List<string> words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count == 0)
                return;
            if (!commands.TryGetValue(words[0].ToLowerInvariant(), out MethodInfo method))
            {
                Record.Add("console", "unknown command: " + words[0]);
                return;
            }
            var args = new ConCommandArgs { commandName = words[0], userArgs = words.Skip(1).ToList() };
            try
            {
                method.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                Record.Add("console", e.InnerException.Message);
            }
        }

        /// <summary>
        /// The character select shows the survivor's lobby display to the local player: a copy of the display prefab
        /// on a mannequin slot of the local network user. Destroying the slot takes it away.
        /// </summary>
        public static GameObject ShowDisplay(string bodyName)
        {
            SurvivorDef survivor = SurvivorCatalog.FindSurvivorDefFromBody(BodyCatalog.FindBodyPrefab(bodyName));
            if (!survivor || !survivor.displayPrefab)
                throw new ArgumentException("no survivor display for " + bodyName);
            var slot = new GameObject("SurvivorMannequinSlot").AddComponent<RoR2.SurvivorMannequins.SurvivorMannequinSlotController>();
            slot.networkUser = localUser.currentNetworkUser;
            return Object.Instantiate(survivor.displayPrefab, slot.transform);
        }

        /// <summary>
        /// Runs the action as a remote client's machine would: NetworkServer.active reads false while it runs. What
        /// it sends to the server arrives on the next frame, where the server receives it.
        /// </summary>
        public static void AsClient(Action action)
        {
            bool was = NetworkServer.playingClient;
            NetworkServer.playingClient = true;
            try
            {
                action();
            }
            finally
            {
                NetworkServer.playingClient = was;
            }
        }

        /// <summary>Ends the run, cleared (won) or lost: the game-over report, then the run is gone with its bodies and masters.</summary>
        public static void EndRun(bool cleared)
        {
            Run run = Run.instance;
            if (!run)
                return;
            run.GameOver(cleared);
            AchievementManager.Uninstall(localUser);
            NetworkUser user = localUser.currentNetworkUser;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList.ToList())
                Object.DestroyImmediate(body.gameObject);
            foreach (CharacterMaster master in CharacterMaster.readOnlyInstancesList.ToList())
                Object.DestroyImmediate(master.gameObject);
            if (user)
                Object.DestroyImmediate(user.gameObject);
            Object.DestroyImmediate(run.gameObject);
        }

        /// <summary>The stage's teleporter event begins at the position, the boss as its boss group; its zone then charges.</summary>
        public static TeleporterInteraction StartTeleporter(Vector3 position, CharacterBody boss)
        {
            if (TeleporterInteraction.instance)
                Object.DestroyImmediate(TeleporterInteraction.instance.gameObject);
            var holder = new GameObject("Teleporter");
            holder.transform.position = position;
            if (Stage.instance)
                holder.transform.SetParent(Stage.instance.transform, true);
            TeleporterInteraction teleporter = holder.AddComponent<TeleporterInteraction>();
            teleporter.holdoutZoneController = holder.AddComponent<HoldoutZoneController>();
            teleporter.bossGroup = holder.AddComponent<BossGroup>();
            teleporter.bossGroup.combatSquad = holder.AddComponent<CombatSquad>();
            if (boss && boss.master)
            {
                teleporter.bossGroup.combatSquad.AddMember(boss.master);
                boss.isBoss = true;
            }
            teleporter.BeginCharging();
            return teleporter;
        }

        /// <summary>The teleporter is charged at once.</summary>
        public static void ChargeTeleporter()
        {
            if (TeleporterInteraction.instance)
                TeleporterInteraction.instance.Charged();
        }

        /// <summary>The False Son falls (his sky-jump death).</summary>
        public static void DefeatFalseSon()
        {
            EntityStates.FalseSonBoss.SkyJumpDeathState.RaiseFalseSonDeathEvent();
        }

        // The application object and the managers the game keeps: made again if a reset took them.
        private static void StartManagers()
        {
            if (!RoR2Application.instance)
                new GameObject("RoR2Application").AddComponent<RoR2Application>();
            if (!GlobalEventManager.instance)
                new GameObject("GlobalEventManager").AddComponent<GlobalEventManager>();
            if (!ProjectileManager.instance)
                new GameObject("ProjectileManager").AddComponent<ProjectileManager>();
            if (!TeamManager.instance)
                new GameObject("TeamManager").AddComponent<TeamManager>();
        }

        // The [ConCommand] static methods of the assemblies handed to the console (R2API's CommandHelper).
        private static void RegisterCommands()
        {
            commands.Clear();
            foreach (Assembly assembly in CommandHelper.assemblies)
                foreach (Type type in assembly.GetTypes())
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        foreach (ConCommandAttribute attribute in method.GetCustomAttributes<ConCommandAttribute>())
                            commands[attribute.commandName.ToLowerInvariant()] = method;
        }

        // A master made the way its prefab would be: its parts are on it before it wakes.
        private static CharacterMaster NewMaster(string name, GameObject bodyPrefab, TeamIndex team, Action<GameObject> addParts)
        {
            var holder = new GameObject(name);
            holder.SetActive(false);
            holder.AddComponent<Inventory>();
            CharacterMaster master = holder.AddComponent<CharacterMaster>();
            master.bodyPrefab = bodyPrefab;
            master.teamIndex = team;
            addParts?.Invoke(holder);
            holder.SetActive(true);
            return master;
        }

        // The chosen skill variants and skin, each only when the local user has its unlockable.
        private static void ApplyLoadout(CharacterBody body, string bodyName)
        {
            GenericSkill[] rows = body.GetComponents<GenericSkill>();
            if (chosenVariants.TryGetValue(bodyName, out Dictionary<int, int> chosen))
                foreach (KeyValuePair<int, int> row in chosen)
                {
                    SkillFamily family = row.Key < rows.Length ? rows[row.Key].skillFamily : null;
                    if (!family || row.Value < 0 || row.Value >= family.variants.Length)
                        continue;
                    SkillFamily.Variant variant = family.variants[row.Value];
                    if (localUser.userProfile.HasUnlockable(variant.unlockableDef))
                        rows[row.Key].SetBaseSkill(variant.skillDef);
                }

            ModelSkinController skins = ModelSkinController.Of(body);
            if (skins && chosenSkins.TryGetValue(bodyName, out int skin) && skin >= 0 && skin < skins.skins.Length
                && localUser.userProfile.HasUnlockable(skins.skins[skin].unlockableDef))
            {
                body.skinIndex = skin;
                skins.ApplySkin(skin);
            }
        }

        // The HUD of the local user, made once a run: a main container and four skill icons, each with its
        // picture, texts, panels, tooltip and key display.
        private static void MakeHud()
        {
            if (Object.FindObjectsOfType<HUD>().Any(h => h.localUser == localUser))
                return;
            var holder = new GameObject("HUD", typeof(RectTransform));
            holder.SetActive(false);
            var container = new GameObject("MainContainer", typeof(RectTransform));
            container.transform.SetParent(holder.transform, false);
            var row = new GameObject("SkillIcons", typeof(RectTransform));
            row.transform.SetParent(container.transform, false);
            for (int i = 0; i < 4; i++)
            {
                var chip = new GameObject("Skill" + (i + 1), typeof(RectTransform));
                chip.transform.SetParent(row.transform, false);
                ((RectTransform)chip.transform).anchoredPosition = new Vector2(i * 72f, 0f);
                ((RectTransform)chip.transform).sizeDelta = new Vector2(64f, 64f);
                SkillIcon icon = chip.AddComponent<SkillIcon>();
                icon.iconImage = Part(chip, "Icon").AddComponent<Image>();
                icon.iconImage.rectTransform.sizeDelta = new Vector2(64f, 64f);
                icon.cooldownRemapPanel = Part(chip, "CooldownPanel").AddComponent<RawImage>();
                icon.cooldownText = Part(chip, "CooldownText").AddComponent<TMPro.TextMeshProUGUI>();
                icon.stockText = Part(chip, "StockText").AddComponent<TMPro.TextMeshProUGUI>();
                icon.isReadyPanelObject = Part(chip, "IsReadyPanel");
                icon.flashPanelObject = Part(chip, "FlashPanel");
                icon.tooltipProvider = chip.AddComponent<TooltipProvider>();
                GameObject key = Part(chip, "SkillKeyText");
                key.AddComponent<TMPro.TextMeshProUGUI>();
                key.AddComponent<InputBindingDisplayController>();
            }
            HUD hud = holder.AddComponent<HUD>();
            hud.localUser = localUser;
            holder.SetActive(true);
        }

        private static GameObject Part(GameObject parent, string name)
        {
            var part = new GameObject(name, typeof(RectTransform));
            part.transform.SetParent(parent.transform, false);
            return part;
        }

        // A plain body, built once a name and registered in the catalog: a capsule hurt box (main and bullseye, its
        // middle the body's core) on the entityPrecise layer, a model with a ChildLocator, a "Body" state machine in
        // GenericCharacterMain, a motor, and stuns taken on its Body machine.
        private static GameObject BuiltBody(string bodyName)
        {
            GameObject prefab = BodyCatalog.FindBodyPrefab(bodyName);
            if (prefab)
                return prefab;

            // Built as a prefab (parked: nothing on it wakes), each part under it before its components.
            GameObject holder = GameObject.CreateParked(bodyName);
            holder.AddComponent<NetworkIdentity>();
            holder.AddComponent<TeamComponent>();
            holder.AddComponent<HealthComponent>();
            holder.AddComponent<InputBankTest>();
            holder.AddComponent<CharacterDirection>();
            holder.AddComponent<KinematicCharacterMotor>();
            holder.AddComponent<CharacterMotor>();
            holder.AddComponent<SkillLocator>();
            holder.AddComponent<SetStateOnHurt>();
            CharacterBody body = holder.AddComponent<CharacterBody>();
            body.baseNameToken = bodyName;
            body.baseMaxHealth = 100f;
            body.baseDamage = 12f;
            body.baseMoveSpeed = 7f;
            body.baseAttackSpeed = 1f;
            body.baseJumpCount = 1;

            var model = new GameObject("mdl" + bodyName);
            model.transform.SetParent(holder.transform, false);
            model.AddComponent<ChildLocator>();
            model.AddComponent<CharacterModel>().body = body;
            holder.AddComponent<ModelLocator>().modelTransform = model.transform;

            var hurtBoxHolder = new GameObject("HurtBox");
            hurtBoxHolder.layer = LayerIndex.entityPrecise.intVal;
            hurtBoxHolder.transform.SetParent(model.transform, false);
            hurtBoxHolder.transform.localPosition = new Vector3(0f, 1f, 0f);
            CapsuleCollider capsule = hurtBoxHolder.AddComponent<CapsuleCollider>();
            capsule.radius = 0.5f;
            capsule.height = 2f;
            capsule.direction = 1;
            HurtBox hurtBox = hurtBoxHolder.AddComponent<HurtBox>();
            hurtBox.healthComponent = holder.GetComponent<HealthComponent>();
            hurtBox.isBullseye = true;
            HurtBoxGroup group = model.AddComponent<HurtBoxGroup>();
            group.hurtBoxes = new[] { hurtBox };
            group.mainHurtBox = hurtBox;
            hurtBox.hurtBoxGroup = group;
            // Its core is the middle of the body, where the hurt box is.
            body.coreTransform = hurtBoxHolder.transform;

            EntityStateMachine machine = holder.AddComponent<EntityStateMachine>();
            machine.customName = "Body";
            machine.initialStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            machine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));

            BodyCatalog.Register(holder);
            return holder;
        }

        private static Player PlayerOf(CharacterBody body)
        {
            Player player = body && body.master ? body.master.GetComponent<Player>() : null;
            if (!player)
                throw new ArgumentException("not a player's body");
            return player;
        }
    }
}
