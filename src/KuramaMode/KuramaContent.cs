/*
 * Sets up the nine-tailed form and its upkeep. Init stores the bundle and builds buffs, effects,
 * skill defs and entity states, and adds KuramaCloneLook to the clone prefab. It then fills a
 * FormDefinition and registers it with FormController, which calls back into OnServerEnter,
 * OnServerExit, OnServerLeftover and OnVisuals. AddChoice puts the selectable form cards on the
 * body and moves the four-tails definition onto its own card. AddHooks subscribes the
 * gauge-feeding damage and death handlers and the stat hook. The definition copies choice at the
 * moment Init runs, so the card it holds depends on AddChoice having run before that.
 */
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode {
    // the nine-tailed beast form: her effects, skills, states, buffs and hooks. she registers
    // with the generic form flow (enter burst, skill swap, revert, buff-tied upkeep).
    public static class KuramaContent {
        /// <summary>
        /// Start of every language token built here.
        /// </summary>
        private const string Prefix = "QUANENIA_NARUTOSHIPPUDEN_";

        public static readonly Color gold = new Color(1f, 0.78f, 0.2f);
        /// <summary>
        /// ChildLocator child names switched on for the form, shared by the definition and
        /// KuramaCloneLook.
        /// </summary>
        public static readonly string[] KuramaRenderers = new string[] { "KuramaBody", "KuramaEyes", "KuramaFire", "KuramaHands" };

        /// <summary>
        /// Null until the end of Init, and IsHim checks for that.
        /// </summary>
        public static FormDefinition definition;
        public static BuffDef formBuff;
        public static BuffDef exhaustedBuff;
        public static BuffDef sharedBuff;
        public static BuffDef cloneCloakBuff;
        public static BuffDef orbsBuff;
        public static BuffDef ballSlowBuff;
        public static SteppedSkillDef flurry;
        public static SkillDef rasenrangan;
        public static SkillDef flash;
        public static SkillDef rasenkyugan;
        public static SkillDef choice;
        public static SkillDef fourChoice;
        public static GameObject auraPrefab;
        public static GameObject skinFlamesPrefab;
        public static GameObject flashEffect;
        public static GameObject enterBurstEffect;
        public static GameObject orbFlightEffect;
        public static GameObject ballArmEffect;
        public static UnlockableDef unlockable;
        /// <summary>
        /// Set first thing in Init; Icon and CreateEffects read it, so neither works before Init.
        /// </summary>
        private static AssetBundle bundle;

        public static void Init(AssetBundle assetBundle, string bodyName) {
            bundle = assetBundle;
            // Falls back to the four-tails icon when the bundle lacks the Kurama one.
            Sprite icon = Icon("texKuramaTransformIcon", "texFourTailsTransformIcon");
            formBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenKuramaMode", icon, gold, false, false);
            // The form buff and the clone cloak buff are hidden markers; the shared buff reuses
            // the form icon and is left visible.
            formBuff.isHidden = true;
            exhaustedBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenKuramaWithdrawn", Icon("texKuramaWithdrawnBuffIcon", "texKuramaTransformIcon"), new Color(0.6f, 0.5f, 0.3f), false, true);
            sharedBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenKuramaShared", icon, gold, false, false);
            cloneCloakBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenKuramaCloneCloak", null, gold, false, false);
            cloneCloakBuff.isHidden = true;
            orbsBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenRasenrangan", Icon("texKuramaOrbsBuffIcon", "texKuramaRasenranganIcon"), new Color(0.45f, 0.75f, 1f), true, false);
            ballSlowBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenRasenkyuganHeld", Icon("texKuramaRasenkyuganIcon", "texKuramaTransformIcon"), gold, false, false);

            // Effects and skills must exist before the definition below reads auraPrefab, flurry,
            // rasenrangan, flash and rasenkyugan.
            CreateEffects();
            CreateSkills();
            AddStates();
            // Registers the Rasenkyugan burst message with R2API networking at load.
            R2API.Networking.NetworkingAPI.RegisterMessageType<Rasenkyugan.BurstMessage>();

            // her clones follow her cloak
            GameObject cloneBody = ShadowClones.cloneBodyPrefab;
            // The clone prefab may not exist; Unity's bool test also treats a destroyed object
            // as absent.
            if (cloneBody) {
                cloneBody.AddComponent<KuramaCloneLook>();
            }

            // Each reference here is copied as it stands now; choice is null if AddChoice hasn't
            // run yet.
            definition = new FormDefinition {
                bodyName = bodyName,
                choice = choice,
                formBuff = formBuff,
                // she rides the four-tails chakra gauge
                gaugeBuff = FourTailsContent.chakraBuff,
                gaugeMax = KuramaStaticValues.gaugeMax,
                enterThreshold = KuramaStaticValues.enterThreshold,
                drainPerSecond = KuramaStaticValues.drainPerSecond,
                power = KuramaStaticValues.formPower,
                phasePower = new[] { KuramaStaticValues.formPower, KuramaStaticValues.linkFormPower },
                key = FourTailsContent.key,
                primary = flurry,
                secondary = rasenrangan,
                utility = flash,
                special = rasenkyugan,
                formRenderers = KuramaRenderers,
                // the normal skin pieces come back when she steps out
                normalRenderers = ShippudenSkins.all,
                skinRenderers = ShippudenSkins.Worn,
                animatorParameter = "Kurama",
                cameraPosition = new Vector3(0f, 0.1f, -10.5f),
                cameraPivotOffset = 1.37f,
                auraPrefab = auraPrefab,
                auraChild = "Chest",
                nameToken = Prefix + "KURAMA_NAME",
                descriptionToken = Prefix + "KURAMA_DESCRIPTION",
                icon = icon,
                color = gold,
                enterState = () => new KuramaEnter(),
                exitState = () => new KuramaRevert(),
                onServerEnter = OnServerEnter,
                onServerExit = OnServerExit,
                onServerLeftover = OnServerLeftover,
                onVisuals = OnVisuals
            };
            FormController.Register(definition);
        }

        public static void AddChoice(GameObject bodyPrefab, AssetBundle assetBundle) {
            // Uses the passed bundle rather than the stored one, so this doesn't depend on Init
            // having run.
            fourChoice = FormChoice.Variant("NarutoShippudenFormFourTails", Prefix + "FOURTAILS_NAME",
                                            Prefix + "FOURTAILS_DESCRIPTION",
                                            assetBundle.LoadAsset<Sprite>("texFourTailsTransformIcon"));
            // Same fallback as Icon: the four-tails icon stands in when the Kurama one is missing.
            Sprite icon = assetBundle.LoadAsset<Sprite>("texKuramaTransformIcon");
            if (!icon) {
                icon = assetBundle.LoadAsset<Sprite>("texFourTailsTransformIcon");
            }
            choice = FormChoice.Variant("NarutoShippudenFormKurama", Prefix + "KURAMA_NAME",
                                        Prefix + "KURAMA_DESCRIPTION", icon);
            KuramaUnlock.Init(icon);
            // her card is locked behind her unlockable, theirs is always open
            FormChoice.Add(bodyPrefab, new[] { fourChoice, choice }, new[] { null, unlockable });

            // the four-tails form answers to its own choice
            if (FourTailsContent.definition != null) {
                // Guarded because the four-tails definition may not be built yet; if so, it keeps
                // whatever choice it already has.
                FourTailsContent.definition.choice = fourChoice;
            }
        }

        /// <summary>
        /// Call once. Each call subscribes the handlers again, and a second call would add gauge
        /// twice per hit and kill.
        /// </summary>
        public static void AddHooks() {
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
        }

        private static void CreateSkills() {
            // A stepped primary with five steps. In RoR2's stepped skills, stepGraceDuration is
            // how long after a use the next press still moves on to the next step instead of
            // starting over.
            flurry = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo(
                "NarutoShippudenKuramaFlurry", Prefix + "KURAMA_FLURRY_NAME",
                Prefix + "KURAMA_FLURRY_DESCRIPTION",
                Icon("texKuramaFlurryIcon", "texNarutoShippudenPrimaryIcon"),
                new SerializableEntityStateType(typeof(KuramaPrimary)), "Weapon", true));
            flurry.stepCount = 5;
            flurry.stepGraceDuration = 0.6f;

            // Runs on the Weapon2 machine, apart from the primary's Weapon machine, so orbs can be
            // thrown mid-combo; it doesn't end sprinting.
            rasenrangan = Skills.CreateSkillDef(new SkillDefInfo {
                skillName = "NarutoShippudenRasenrangan",
                skillNameToken = Prefix + "KURAMA_RASENRANGAN_NAME",
                skillDescriptionToken = Prefix + "KURAMA_RASENRANGAN_DESCRIPTION",
                skillIcon = Icon("texKuramaRasenranganIcon", "texNarutoShippudenSecondaryIcon"),
                activationState = new SerializableEntityStateType(typeof(Rasenrangan)),
                activationStateMachineName = "Weapon2",
                interruptPriority = InterruptPriority.Skill,
                baseRechargeInterval = KuramaStaticValues.orbsCooldown,
                baseMaxStock = 1,
                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });

            // The dash runs on the Body machine at PrioritySkill. It holds flashCharges stocks,
            // spends one per use and gets one back per recharge.
            flash = Skills.CreateSkillDef(new SkillDefInfo {
                skillName = "NarutoShippudenKuramaFlash",
                skillNameToken = Prefix + "KURAMA_FLASH_NAME",
                skillDescriptionToken = Prefix + "KURAMA_FLASH_DESCRIPTION",
                skillIcon = Icon("texKuramaFlashIcon", "texNarutoShippudenUtilityIcon"),
                activationState = new SerializableEntityStateType(typeof(KuramaFlash)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseRechargeInterval = KuramaStaticValues.flashCooldown,
                baseMaxStock = KuramaStaticValues.flashCharges,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,
                isCombatSkill = false,
                mustKeyPress = true,
                cancelSprintingOnActivation = false
            });

            // Shares the Weapon machine with the flurry, so the two never run at once; unlike the
            // others it ends sprinting.
            rasenkyugan = Skills.CreateSkillDef(new SkillDefInfo {
                skillName = "NarutoShippudenRasenkyugan",
                skillNameToken = Prefix + "KURAMA_RASENKYUGAN_NAME",
                skillDescriptionToken = Prefix + "KURAMA_RASENKYUGAN_DESCRIPTION",
                skillIcon = Icon("texKuramaRasenkyuganIcon", "texNarutoShippudenSpecialIcon"),
                activationState = new SerializableEntityStateType(typeof(Rasenkyugan)),
                activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.Skill,
                baseRechargeInterval = KuramaStaticValues.ballCooldown,
                baseMaxStock = 1,
                isCombatSkill = true,
                mustKeyPress = true,
                cancelSprintingOnActivation = true
            });
        }

        /// <summary>
        /// Besides the four skill states and the enter and revert pair, KuramaCombo and
        /// KuramaAirBlow are registered too.
        /// </summary>
        private static void AddStates() {
            Modules.Content.AddEntityState(typeof(KuramaEnter));
            Modules.Content.AddEntityState(typeof(KuramaRevert));
            Modules.Content.AddEntityState(typeof(KuramaPrimary));
            Modules.Content.AddEntityState(typeof(KuramaCombo));
            Modules.Content.AddEntityState(typeof(KuramaAirBlow));
            Modules.Content.AddEntityState(typeof(Rasenrangan));
            Modules.Content.AddEntityState(typeof(KuramaFlash));
            Modules.Content.AddEntityState(typeof(Rasenkyugan));
        }

        private static void CreateEffects() {
            // Prefers a bundled aura; otherwise a gold copy of the four-tails aura. The result is
            // null if both are missing.
            auraPrefab = bundle.LoadAsset<GameObject>("KuramaAura");
            if (!auraPrefab) {
                auraPrefab = Tinted(FourTailsContent.auraPrefab, "KuramaAura", gold, 1f);
            }
            skinFlamesPrefab = bundle.LoadAsset<GameObject>("KuramaSkinFlames");
            // When loaded, the prefab must carry EffectComponent, DestroyOnTimer and VFXAttributes
            // for the three lines below.
            flashEffect = Modules.Asset.LoadEffect(bundle, "KuramaFlash");
            // scaled, short-lived and never pooled
            if (flashEffect) {
                flashEffect.GetComponent<EffectComponent>().applyScale = true;
                flashEffect.GetComponent<DestroyOnTimer>().duration = 1.2f;
                flashEffect.GetComponent<VFXAttributes>().DoNotPool = true;
            }
            // Registered as an effect def so EffectManager can spawn it. A missing four-tails
            // burst leaves it null and unregistered.
            enterBurstEffect = Tinted(FourTailsContent.burstEffect, "KuramaBurst", gold, 1f);
            if (enterBurstEffect) {
                Modules.Content.CreateAndAddEffectDef(enterBurstEffect);
            }
            orbFlightEffect = KuramaOrbFlight.CreatePrefab();
            ballArmEffect = KuramaBallArm.CreatePrefab();
            // The dash trail gets the same gold copy treatment; it is null if the source trail is
            // missing.
            KuramaFlashStreak.trailPrefab = Tinted(ShippudenAssets.dashTrailPrefab, "KuramaFlashTrail", gold, 1f);
        }

        // a fire effect knocked to her colour and transparency
        public static GameObject Tinted(GameObject prefab, string name, Color color, float alpha) {
            // A missing source gives a null result, so callers must test what they get back.
            if (!prefab) {
                return null;
            }
            // The third argument is false, so the copy is not registered as a networked object.
            GameObject clone = PrefabAPI.InstantiateClone(prefab, name, false);

            // The true flag includes inactive children, so particle systems switched off by
            // default are tinted too.
            foreach (ParticleSystem particle in clone.GetComponentsInChildren<ParticleSystem>(true)) {
                var main = particle.main;
                Color authored = main.startColor.color;
                // Hue comes from color, and the authored alpha is scaled by alpha. For example, an
                // authored alpha of 0.8 with alpha 1 stays 0.8.
                main.startColor = new Color(color.r, color.g, color.b, authored.a * alpha);
                var colorOverLifetime = particle.colorOverLifetime;
                // The lifetime colour becomes white so it doesn't fight the start tint; only its
                // alpha keys are kept. With no gradient set it uses a fade from 1 at birth to 0 at
                // death.
                if (colorOverLifetime.enabled) {
                    Gradient gradient = new Gradient();
                    Gradient curve = colorOverLifetime.color.gradient;
                    GradientAlphaKey[] alphaKeys = curve != null
                        ? curve.alphaKeys
                        : new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) };
                    gradient.SetKeys(new[] { new GradientColorKey(Color.white, 0f),
                                             new GradientColorKey(Color.white, 1f) }, alphaKeys);
                    colorOverLifetime.color = gradient;
                }
            }
            foreach (Renderer renderer in clone.GetComponentsInChildren<Renderer>(true)) {
                // sharedMaterials returns a copy of the array, so the edits only land through the
                // assignment after the loop.
                Material[] materials = renderer.sharedMaterials;
                for (int index = 0; index < materials.Length; index++) {
                    Material material = materials[index];
                    if (!material) {
                        continue;
                    }
                    // instances, not the shared bundle asset: the tint goes onto these
                    material = new Material(material) { name = material.name + "Gold" };
                    materials[index] = material;
                    foreach (string tintProperty in new[] { "_TintColor", "_Color", "_EmissionColor" }) {
                        if (!material.HasProperty(tintProperty)) {
                            continue;
                        }
                        Color old = material.GetColor(tintProperty);
                        // The brightest channel sets the gold's strength. For example, old (0.5,
                        // 0.2, 0.1, 0.7) gives 0.5 and then (0.5, 0.39, 0.1, 0.7).
                        float brightness = Mathf.Max(old.r, Mathf.Max(old.g, old.b));
                        material.SetColor(tintProperty, new Color(color.r * brightness, color.g * brightness,
                                                                  color.b * brightness, old.a));
                    }
                }
                renderer.sharedMaterials = materials;
            }
            return clone;
        }

        /// <summary>
        /// Reads only the form buff, so it is false both before Init and once the buff is removed.
        /// </summary>
        public static bool IsTransformed(CharacterBody body) =>
            body && formBuff && body.HasBuff(formBuff);

        /// <summary>
        /// Compares by reference to the registered definition, so it is false until Init has run.
        /// </summary>
        public static bool IsHim(CharacterBody body) =>
            body && definition != null && FormController.DefinitionOf(body) == definition;

        public static bool Withdrawn(CharacterBody body) =>
            body && exhaustedBuff && body.HasBuff(exhaustedBuff);

        public static bool Shared(CharacterBody body) =>
            body && sharedBuff && body.HasBuff(sharedBuff);

        public static bool Cloaked(CharacterBody clone) =>
            clone && cloneCloakBuff && clone.HasBuff(cloneCloakBuff);

        // a cloaked clone gets 75% more health and about 57% more damage
        public static void CloneStats(CharacterBody clone, ref float maxHealth, ref float damage) {
            // An uncloaked clone keeps its values. Cloaked, 1000 health becomes 1750, and the
            // values are scaled in place through the refs.
            if (!Cloaked(clone)) {
                return;
            }
            maxHealth *= 1.75f;
            damage *= 1.5714287f;
        }

        private static void OnServerEnter(CharacterBody body) {
            // Entering again wipes any leftover exhaustion and any shared-burn timer before the
            // upkeep starts.
            body.ClearTimedBuffs(exhaustedBuff);
            body.ClearTimedBuffs(sharedBuff);
            Link(body);
        }

        // the upkeep component goes up with her mode and switches itself off once it's over
        private static void Link(CharacterBody body) {
            // Reuses the one component per body. Enabling it restarts an upkeep that switched
            // itself off.
            KuramaLink link = body.GetComponent<KuramaLink>();
            if (!link) {
                link = body.gameObject.AddComponent<KuramaLink>();
            }
            link.enabled = true;
        }

        private static void OnServerExit(CharacterBody body) {
            // Orbs are cleared on every exit. Exhaustion and clone dismissal come only when the
            // gauge is empty (0.01 or less) and she is alive, so death and a revert with gauge
            // left skip them.
            KuramaOrbs.ServerClear(body);
            FormGauge chakra = FormGauge.Of(body);
            if (chakra && chakra.value <= 0.01f && body.healthComponent && body.healthComponent.alive) {
                body.AddTimedBuff(exhaustedBuff, KuramaStaticValues.exhaustedDuration);
                ShadowClones.DismissOwnClones(body);
            }
        }

        // what's left over of the gauge keeps her shared fire burning for a while
        private static void OnServerLeftover(CharacterBody body, float left) {
            // Seconds of shared burn, for example left 0.3 gives 30 times
            // leftoverSharedPerPercent. Less than half a second gives nothing.
            float burn = left * 100f * KuramaStaticValues.leftoverSharedPerPercent;
            if (!sharedBuff || burn < 0.5f) {
                return;
            }
            // Replaces any running shared timer instead of adding to it, then makes sure the
            // upkeep runs so clones keep their cloak.
            body.ClearTimedBuffs(sharedBuff);
            body.AddTimedBuff(sharedBuff, burn);
            Link(body);
        }

        private static void OnVisuals(CharacterBody body, Transform model, bool on) {
            // The steam puff comes only when the visuals turn off on a living body, so a death
            // shows none.
            if (!on && FourTailsContent.steamEffect && body && body.healthComponent && body.healthComponent.alive) {
                EffectManager.SpawnEffect(FourTailsContent.steamEffect, new EffectData {
                    origin = body.corePosition
                }, false);
            }
        }

        private static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args) {
            if (!sender) {
                return;
            }
            // Three independent checks: the form's speed, the held ball's slow and armour, and a
            // cloaked clone's attack speed. The last one adds to what CloneStats gives.
            if (IsTransformed(sender)) {
                args.moveSpeedMultAdd += KuramaStaticValues.moveSpeedBonus;
            }
            if (ballSlowBuff && sender.HasBuff(ballSlowBuff)) {
                // a held Rasenkyugan roots her and hardens her
                args.moveSpeedReductionMultAdd += KuramaStaticValues.ballMoveSlow;
                args.armorAdd += KuramaStaticValues.ballArmor;
            }
            if (Cloaked(sender)) {
                args.attackSpeedMultAdd += KuramaStaticValues.cloneAttackSpeed;
            }
        }

        // her gauge: +0.5 per proc coefficient of damage she deals, +0.25 for her clones' hits
        private static void OnServerDamageDealt(DamageReport report) {
            // Server only. Self-hits and same-team hits never feed the gauge.
            if (!NetworkServer.active || report == null || report.damageInfo == null || !report.attackerBody
                || report.attackerBody == report.victimBody || report.attackerTeamIndex == report.victimTeamIndex) {
                return;
            }
            float proc = report.damageInfo.procCoefficient;
            // A hit with a proc coefficient of zero or below adds nothing.
            if (proc <= 0f) {
                return;
            }
            CharacterBody feeder = report.attackerBody;
            if (IsHim(feeder)) {
                FormGauge.Add(feeder, KuramaStaticValues.gaugePerProc * proc);
            } else if (ShadowClones.IsClone(feeder)) {
                CharacterBody owner = OwnerOf(feeder);
                if (IsHim(owner)) {
                    FormGauge.Add(owner, KuramaStaticValues.gaugePerCloneProc * proc);
                }
            }
        }

        // ...and a kill burst: 25 for a champion or boss, 10 for an elite, 3 for anything else
        private static void OnCharacterDeath(DamageReport report) {
            if (!NetworkServer.active || report == null) {
                return;
            }
            CharacterBody attacker = report.attackerBody;
            // Unlike damage, a clone's kill counts as its owner's at the full kill rate.
            if (ShadowClones.IsClone(attacker)) {
                attacker = OwnerOf(attacker);
            }
            if (!IsHim(attacker)) {
                return;
            }
            CharacterBody victim = report.victimBody;
            // Champion or boss is checked first, so an elite boss gets the boss amount. A missing
            // victim gets the plain amount.
            float amount = victim && (victim.isChampion || victim.isBoss) ? KuramaStaticValues.gaugePerBossKill
                : victim && victim.isElite ? KuramaStaticValues.gaugePerEliteKill : KuramaStaticValues.gaugePerKill;
            FormGauge.Add(attacker, amount);
        }

        /// <summary>
        /// Goes from the clone's master to its owner master to that master's body; any missing link
        /// gives null.
        /// </summary>
        public static CharacterBody OwnerOf(CharacterBody clone) {
            CharacterMaster master = clone ? clone.master : null;
            CharacterMaster owner = master && master.minionOwnership ? master.minionOwnership.ownerMaster : null;
            return owner ? owner.GetBody() : null;
        }

        private static Sprite Icon(string name, string fallback) {
            Sprite icon = bundle.LoadAsset<Sprite>(name);
            // Returns null when both sprites are missing from the bundle.
            return icon ? icon : bundle.LoadAsset<Sprite>(fallback);
        }
    }
}
