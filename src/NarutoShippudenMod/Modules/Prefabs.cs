using System;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using NarutoShippudenMod.Modules.Characters;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace NarutoShippudenMod.Modules
{
    /// <summary>
    /// Builds the character's prefabs from the bundle's bare model: the body with its parts, the
    /// lobby display and the AI masters. Prefabs are parked copies (PrefabAPI.InstantiateClone),
    /// so nothing on them wakes until the game instantiates them.
    /// </summary>
    internal static class Prefabs
    {
        // The body's capsule, centred on the body's origin: its bottom is the feet.
        private const float capsuleRadius = 0.5f;
        private const float capsuleHeight = 1.82f;

        /// <summary>
        /// A parked prefab with nothing on it but its transform. A live object is copied and
        /// thrown away at once, so no component ever wakes on the live one.
        /// </summary>
        private static GameObject CreateEmptyPrefab(string name)
        {
            GameObject temporary = new GameObject(name);
            GameObject prefab = PrefabAPI.InstantiateClone(temporary, name, false);
            Object.DestroyImmediate(temporary);
            return prefab;
        }

        /// <summary>
        /// The body: its parts on the root, a copy of the model under "ModelBase" (feet at the
        /// bottom of the capsule) and the aim origin. The model gets a main hurt box; its
        /// CharacterModel is set up apart (SetupCharacterModel), and the state machines and skills
        /// are added afterwards by the survivor.
        /// </summary>
        public static GameObject CreateBodyPrefab(GameObject modelAsset, BodyInfo bodyInfo)
        {
            GameObject bodyPrefab = CreateEmptyPrefab(bodyInfo.bodyName);
            Transform root = bodyPrefab.transform;

            Transform modelBase = new GameObject("ModelBase").transform;
            modelBase.SetParent(root, false);
            modelBase.localPosition = new Vector3(0f, -capsuleHeight / 2f, 0f);

            Transform aimOrigin = new GameObject("AimOrigin").transform;
            aimOrigin.SetParent(root, false);
            aimOrigin.localPosition = new Vector3(0f, 0.6f, 0f);

            GameObject model = Object.Instantiate(modelAsset, modelBase, false);
            model.name = modelAsset.name;
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;

            bodyPrefab.AddComponent<NetworkIdentity>();

            CharacterBody body = bodyPrefab.AddComponent<CharacterBody>();
            body.baseNameToken = bodyInfo.bodyNameToken;
            body.subtitleNameToken = bodyInfo.subtitleNameToken;
            body.portraitIcon = bodyInfo.characterPortrait;
            body.bodyColor = bodyInfo.bodyColor;
            body.defaultCrosshairPrefab = bodyInfo.crosshair;
            body.preferredPodPrefab = bodyInfo.podPrefab;
            body.aimOriginTransform = aimOrigin;
            body.hullClassification = HullClassification.Human;

            // Level growth as the game's survivors have it: +30% health and +20% regen and damage
            // of the base per level.
            body.baseMaxHealth = bodyInfo.maxHealth;
            body.levelMaxHealth = bodyInfo.maxHealth * 0.3f;
            body.baseRegen = bodyInfo.healthRegen;
            body.levelRegen = bodyInfo.healthRegen * 0.2f;
            body.baseArmor = bodyInfo.armor;
            body.baseDamage = bodyInfo.damage;
            body.levelDamage = bodyInfo.damage * 0.2f;
            body.baseMoveSpeed = bodyInfo.moveSpeed;
            body.baseJumpCount = bodyInfo.jumpCount;
            body.baseAttackSpeed = 1f;
            body.baseCrit = 1f;
            body.baseAcceleration = 80f;
            body.baseJumpPower = 15f;
            body.sprintingSpeedMultiplier = 1.45f;

            bodyPrefab.AddComponent<HealthComponent>();
            bodyPrefab.AddComponent<TeamComponent>();
            bodyPrefab.AddComponent<InputBankTest>();
            bodyPrefab.AddComponent<SkillLocator>();

            CapsuleCollider capsule = bodyPrefab.AddComponent<CapsuleCollider>();
            capsule.radius = capsuleRadius;
            capsule.height = capsuleHeight;
            capsule.center = Vector3.zero;
            // A body's rigid body is kinematic: the motor moves it.
            Rigidbody rigidbody = bodyPrefab.AddComponent<Rigidbody>();
            rigidbody.isKinematic = true;
            KinematicCharacterMotor kinematicMotor = bodyPrefab.AddComponent<KinematicCharacterMotor>();
            kinematicMotor.Capsule = capsule;
            kinematicMotor.SetCapsuleDimensions(capsuleRadius, capsuleHeight, 0f);
            CharacterMotor motor = bodyPrefab.AddComponent<CharacterMotor>();
            motor.Motor = kinematicMotor;
            motor.mass = 100f;
            motor.airControl = 0.25f;

            CharacterDirection direction = bodyPrefab.AddComponent<CharacterDirection>();
            direction.targetTransform = modelBase;
            direction.turnSpeed = 720f;

            ModelLocator modelLocator = bodyPrefab.AddComponent<ModelLocator>();
            modelLocator.modelTransform = model.transform;

            CharacterCameraParams cameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
            cameraParams.name = bodyInfo.bodyName + "CameraParams";
            cameraParams.data.idealLocalCameraPos = new Vector3(0f, 0f, -10f);
            cameraParams.data.pivotVerticalOffset = 1.37f;
            CameraTargetParams cameraTarget = bodyPrefab.AddComponent<CameraTargetParams>();
            cameraTarget.cameraParams = cameraParams;

            CharacterDeathBehavior deathBehavior = bodyPrefab.AddComponent<CharacterDeathBehavior>();
            deathBehavior.deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));
            deathBehavior.idleStateMachine = new EntityStateMachine[0];

            SetStateOnHurt setStateOnHurt = bodyPrefab.AddComponent<SetStateOnHurt>();
            setStateOnHurt.canBeHitStunned = false;
            setStateOnHurt.canBeStunned = true;
            setStateOnHurt.canBeFrozen = true;
            setStateOnHurt.idleStateMachine = new EntityStateMachine[0];

            SetupHurtBoxes(model, bodyPrefab.GetComponent<HealthComponent>());
            return bodyPrefab;
        }

        /// <summary>
        /// One capsule hurt box around the whole figure, on the hurt box layer: the main hurt box
        /// and the bullseye that searches aim for.
        /// </summary>
        private static void SetupHurtBoxes(GameObject model, HealthComponent healthComponent)
        {
            GameObject hurtBoxObject = new GameObject("MainHurtBox");
            hurtBoxObject.transform.SetParent(model.transform, false);
            hurtBoxObject.transform.localPosition = new Vector3(0f, capsuleHeight / 2f, 0f);
            hurtBoxObject.layer = LayerIndex.entityPrecise.intVal;

            CapsuleCollider collider = hurtBoxObject.AddComponent<CapsuleCollider>();
            collider.radius = capsuleRadius * 0.9f;
            collider.height = capsuleHeight;

            HurtBoxGroup group = model.AddComponent<HurtBoxGroup>();
            HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = healthComponent;
            hurtBox.hurtBoxGroup = group;
            hurtBox.isBullseye = true;
            hurtBox.damageModifier = HurtBox.DamageModifier.Normal;
            hurtBox.indexInGroup = 0;

            group.hurtBoxes = new[] { hurtBox };
            group.mainHurtBox = hurtBox;
        }

        /// <summary>
        /// The model's CharacterModel: one renderer info for each renderer child the ChildLocator
        /// finds, with its material (turned to the game's shader unless dontHotpoo).
        /// </summary>
        public static CharacterModel SetupCharacterModel(GameObject model, CustomRendererInfo[] customInfos, CharacterBody body)
        {
            CharacterModel characterModel = model.GetComponent<CharacterModel>();
            if (!characterModel)
            {
                characterModel = model.AddComponent<CharacterModel>();
            }
            characterModel.body = body;

            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            var rendererInfos = new System.Collections.Generic.List<CharacterModel.RendererInfo>();
            foreach (CustomRendererInfo info in customInfos)
            {
                Transform child = childLocator ? childLocator.FindChild(info.childName) : null;
                Renderer renderer = child ? child.GetComponent<Renderer>() : null;
                if (!renderer)
                {
                    Log.Error($"no renderer {info.childName} on {model.name}: it is left out of the character model");
                    continue;
                }

                Material material = info.material ? info.material : renderer.sharedMaterial;
                if (material && !info.dontHotpoo)
                {
                    material = Materials.ConvertDefaultShaderToHopoo(material);
                }
                renderer.sharedMaterial = material;

                rendererInfos.Add(new CharacterModel.RendererInfo
                {
                    renderer = renderer,
                    defaultMaterial = material,
                    ignoreOverlays = info.ignoreOverlays
                });
            }
            characterModel.baseRendererInfos = rendererInfos.ToArray();
            return characterModel;
        }

        /// <summary>
        /// The lobby display: a parked copy of the bundle's display model with its own
        /// CharacterModel.
        /// </summary>
        public static GameObject CreateDisplayPrefab(GameObject displayAsset, CustomRendererInfo[] customInfos)
        {
            GameObject display = PrefabAPI.InstantiateClone(displayAsset, displayAsset.name, false);
            SetupCharacterModel(display, customInfos, null);
            return display;
        }

        /// <summary>
        /// A named group of boxes on the model for melee attacks (an OverlapAttack's hitBoxGroup,
        /// found by name with FindHitBoxGroup). Each transform becomes a box: its position,
        /// rotation and scale are the box.
        /// </summary>
        public static void SetupHitBoxGroup(GameObject model, string groupName, Transform[] boxes)
        {
            HitBox[] hitBoxes = boxes.Select(box => box.gameObject.AddComponent<HitBox>()).ToArray();

            HitBoxGroup group = model.AddComponent<HitBoxGroup>();
            group.groupName = groupName;
            group.hitBoxes = hitBoxes;
        }

        /// <summary>
        /// Removes the body's state machines, and the references the death and stun parts keep
        /// to them.
        /// </summary>
        public static void ClearEntityStateMachines(GameObject body)
        {
            foreach (EntityStateMachine machine in body.GetComponents<EntityStateMachine>())
            {
                Object.DestroyImmediate(machine);
            }

            CharacterDeathBehavior deathBehavior = body.GetComponent<CharacterDeathBehavior>();
            if (deathBehavior)
            {
                deathBehavior.deathStateMachine = null;
                deathBehavior.idleStateMachine = new EntityStateMachine[0];
            }

            SetStateOnHurt setStateOnHurt = body.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt)
            {
                setStateOnHurt.targetStateMachine = null;
                setStateOnHurt.idleStateMachine = new EntityStateMachine[0];
            }
        }

        /// <summary>
        /// The machine that runs the body itself (moving, most skills): death and stuns are set on
        /// it.
        /// </summary>
        public static EntityStateMachine AddMainEntityStateMachine(GameObject body, string machineName, Type mainStateType, Type initialStateType)
        {
            EntityStateMachine machine = body.AddComponent<EntityStateMachine>();
            machine.customName = machineName;
            machine.mainStateType = new SerializableEntityStateType(mainStateType);
            machine.initialStateType = new SerializableEntityStateType(initialStateType);

            CharacterDeathBehavior deathBehavior = body.GetComponent<CharacterDeathBehavior>();
            if (deathBehavior)
            {
                deathBehavior.deathStateMachine = machine;
            }

            SetStateOnHurt setStateOnHurt = body.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt)
            {
                setStateOnHurt.targetStateMachine = machine;
            }
            return machine;
        }

        /// <summary>
        /// A side machine (weapon swings), idle when nothing runs on it. Death and stuns send it
        /// back to idle.
        /// </summary>
        public static EntityStateMachine AddEntityStateMachine(GameObject body, string machineName)
        {
            EntityStateMachine machine = body.AddComponent<EntityStateMachine>();
            machine.customName = machineName;
            machine.mainStateType = new SerializableEntityStateType(typeof(Idle));
            machine.initialStateType = new SerializableEntityStateType(typeof(Idle));

            CharacterDeathBehavior deathBehavior = body.GetComponent<CharacterDeathBehavior>();
            if (deathBehavior)
            {
                deathBehavior.idleStateMachine = deathBehavior.idleStateMachine.Append(machine).ToArray();
            }

            SetStateOnHurt setStateOnHurt = body.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt)
            {
                setStateOnHurt.idleStateMachine = setStateOnHurt.idleStateMachine.Append(machine).ToArray();
            }
            return machine;
        }

        /// <summary>
        /// A master for the body with nothing in its mind yet: the caller adds the AI's skill
        /// drivers. It is added to the content.
        /// </summary>
        public static GameObject CreateBlankMasterPrefab(GameObject bodyPrefab, string masterName)
        {
            GameObject masterPrefab = CreateEmptyPrefab(masterName);
            masterPrefab.AddComponent<NetworkIdentity>();

            CharacterMaster master = masterPrefab.AddComponent<CharacterMaster>();
            master.bodyPrefab = bodyPrefab;
            master.teamIndex = TeamIndex.Monster;

            masterPrefab.AddComponent<Inventory>();
            masterPrefab.AddComponent<MinionOwnership>();
            masterPrefab.AddComponent<BaseAI>();

            Content.AddMasterPrefab(masterPrefab);
            return masterPrefab;
        }
    }
}
