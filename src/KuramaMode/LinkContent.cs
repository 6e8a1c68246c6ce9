/*
 * Builds the Link phase of Kurama's Chakra Mode and the states that run its primary attack. Init
 * loads sprites from the bundle and registers four buffs, a network sound, effects, projectiles,
 * four skill defs and the entity states. It then hooks them into the existing form definition, so
 * phase 1 swaps renderers, skills, icons, camera and animator value. Stage reads Form Mastery to
 * choose the phase, and both the definition's callbacks and the stat hook read it on every call.
 * For the primary, LinkPrimary picks the next state on the authority: the ground chain, or one of
 * three aerial swings counted by the body's AirChain.
 */
using System;
using System.Linq;
using System.Reflection;
using EntityStates;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.BaseStates;
using NarutoShippudenMod.Survivors.NarutoShippuden;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using R2API;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode
{
    public static class LinkContent
    {
        /// <summary>
        /// Renderer names used in phase 1. Wire appends them to the Kurama renderers for the whole
        /// form and picks between the two lists for each phase.
        /// </summary>
        public static readonly string[] LinkRenderers = new[] { "LinkBody", "LinkEyes", "LinkJacket", "LinkFire", "LinkHands" };
        public static readonly Color orange = new Color(1f, 0.55f, 0.15f);

        /// <summary>
        /// Created in Init. The stat hook checks each buff for null before using it, so a buff that
        /// was never created changes no stats.
        /// </summary>
        public static BuffDef allyCloakBuff, cloneLinkBuff, headGuardBuff, bijuuGuardBuff;
        public static SteppedSkillDef combo;
        public static SkillDef miniBall, kuramaHead;
        public static LinkBijuuSkillDef bijuu;
        public static Sprite formIcon;
        public static GameObject headPrefab, miniProjectile, quickProjectile, miniBurstEffect, bijuuFlightEffect;
        public static NetworkSounds biteSound;
        /// <summary>
        /// Kept from Init. Icon and CreateEffects read it, so both need it to be set first.
        /// </summary>
        static AssetBundle bundle;

        // Form phase off the Mastery: 0 is Kurama's Chakra Mode, 1 is the Link Mode, from twenty Mastery on.
        public static int Stage(CharacterBody body) => FormMastery.Level(body) >= LinkStaticValues.linkLevel ? 1 : 0;
        /// <summary>
        /// True only while the body is transformed and its Mastery has reached the Link level. A
        /// transformed body below that level stays in phase 0.
        /// </summary>
        public static bool InLink(CharacterBody body) => KuramaContent.IsTransformed(body) && Stage(body) == 1;

        public static void Init(AssetBundle assetBundle)
        {
            // Stored first, since every loader below reads the bundle.
            bundle = assetBundle;
            formIcon = Icon("texLinkTransformIcon", "texKuramaTransformIcon");
            allyCloakBuff = Content.CreateAndAddBuff("NarutoShippudenLinkCloak", Icon("texLinkCloakBuffIcon", "texKuramaTransformIcon"), orange, false, false);
            cloneLinkBuff = Content.CreateAndAddBuff("NarutoShippudenLinkCloneCloak", null, orange, false, false); cloneLinkBuff.isHidden = true;
            headGuardBuff = Content.CreateAndAddBuff("NarutoShippudenLinkHead", null, orange, false, false); headGuardBuff.isHidden = true;
            bijuuGuardBuff = Content.CreateAndAddBuff("NarutoShippudenLinkBijuuGuard", Icon("texLinkBijuuBuffIcon", "texLinkBijuuIcon"), orange, false, false);
            // The sound name is read once here, so the network sound is fixed at Init even though
            // LinkSounds recomputes its names on each read.
            biteSound = Content.CreateAndAddNetworkSounds(LinkSounds.biteHit);
            CreateEffects();
            CreateSkills();
            AddStates();
            // Wire runs last because it builds the phase skill array from combo, miniBall,
            // kuramaHead and bijuu, and the icon list from formIcon. Calling it before
            // CreateSkills would store nulls there.
            Wire(KuramaContent.definition);
        }

        public static void AddHooks()
        {
            // Registered apart from Init. Until this runs, neither the buffs nor the Link armor
            // change stats.
            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
        }

        static Sprite Icon(string name, string fallback)
        {
            // Loads name, and if that sprite is missing loads fallback instead. With a null
            // fallback it returns the missing result: for example, an absent texLinkBijuuComboIcon
            // leaves comboIcon null, so LinkBijuuSkillDef keeps the base icon.
            Sprite s = bundle.LoadAsset<Sprite>(name);
            return s ? s : fallback != null ? bundle.LoadAsset<Sprite>(fallback) : s;
        }

        /// <summary>Attaches the Link to Kurama's Chakra Mode definition; until it exists there is nothing to link into.</summary>
        static void Wire(FormDefinition definition)
        {
            if (definition == null) { Log.Error("the Kurama Link Mode: no Kurama Chakra Mode to add it to"); return; }
            string prefix = "QUANENIA_NARUTOSHIPPUDEN_";
            // The chakra camera and pivot are copied before cameraOf is replaced, so phase 0 keeps
            // the values the definition held when Wire ran.
            var chakraCamera = definition.cameraPosition;
            float chakraPivot = definition.cameraPivotOffset;
            definition.formRenderers = KuramaContent.KuramaRenderers.Concat(LinkRenderers).ToArray();
            definition.phaseOf = Stage;
            // Skill, icon and token arrays are indexed by phase: slot 0 is phase 0 and slot 1 is
            // the Link, which gets the four skills in slot order.
            definition.phaseSkills = new[] { null, new[] { combo, miniBall, kuramaHead, bijuu } };
            definition.formSkinRenderers = body => Stage(body) == 1 ? LinkRenderers : KuramaContent.KuramaRenderers;
            definition.animatorValueOf = body => Stage(body) == 1 ? 2f : 1f;
            // The Link uses a fixed camera offset and pivot. Phase 0 returns the pair captured
            // above.
            definition.cameraOf = body => Stage(body) == 1 ? (new Vector3(0f, 0.5f, -12.5f), 1.6f) : (chakraCamera, chakraPivot);
            definition.phaseIcons = new[] { definition.icon, formIcon };
            definition.phaseNameTokens = new[] { null, prefix + "LINK_NAME" };
            definition.phaseDescriptionTokens = new[] { null, prefix + "LINK_DESCRIPTION" };
            definition.onPhaseChanged = OnPhaseChanged;
        }

        static void OnPhaseChanged(CharacterBody body, Transform model, int phase)
        {
            if (!body) return;
            // Falls back to the rasengan blast when the Kurama enter burst is missing. If neither
            // exists, no effect spawns but the sound still plays.
            GameObject burst = KuramaContent.enterBurstEffect ? KuramaContent.enterBurstEffect : ShippudenAssets.rasenganBlastEffect;
            // Spawned with transmit false, so the burst shows only on the machine running this
            // callback.
            if (burst) EffectManager.SpawnEffect(burst, new EffectData { origin = body.footPosition, scale = 6f }, false);
            Util.PlaySound(KuramaSounds.transform, body.gameObject);
            // Only entering the Link speaks. Dropping back to phase 0 gets the burst and sound
            // alone.
            if (phase == 1) StormVoice.Say(body.gameObject, NarutoVoiceLines.LinkAwaken, 1f, true);
        }

        static void OnGetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (!sender) return;
            if (allyCloakBuff && sender.HasBuff(allyCloakBuff)) args.armorAdd += LinkStaticValues.allyCloakArmor;
            // R2API divides move speed by one plus the summed reduction, so this +1 on its own
            // halves the body's speed.
            if (headGuardBuff && sender.HasBuff(headGuardBuff)) args.moveSpeedReductionMultAdd += 1f;
            if (bijuuGuardBuff && sender.HasBuff(bijuuGuardBuff))
            {
                args.armorAdd += 100f;
                args.moveSpeedReductionMultAdd += 32.333336f;
            }
            // Link armor comes from the form state rather than a buff, so it applies for as long
            // as InLink holds.
            if (InLink(sender))
            {
                args.armorAdd += LinkStaticValues.linkArmor;
            }
        }

        static void CreateSkills()
        {
            string prefix = "QUANENIA_NARUTOSHIPPUDEN_";
            // A slot-stepped def whose current step reaches LinkPrimary through SetStep. Its five
            // steps match the five swings LinkCombo clamps to.
            combo = Skills.CreateSkillDef<SlotSteppedSkillDef>(new SkillDefInfo("NarutoShippudenLinkCombo", prefix + "LINK_COMBO_NAME",
                prefix + "LINK_COMBO_DESCRIPTION", Icon("texLinkComboIcon", "texKuramaFlurryIcon"), new SerializableEntityStateType(typeof(LinkPrimary)), "Weapon", true));
            combo.stepCount = 5;
            // If the next press comes later than this grace, the chain restarts at the first step.
            combo.stepGraceDuration = 0.6f;
            // Runs on the Body state machine with several stocks and does not cancel sprinting.
            // The other two skills use the Weapon machine and do cancel it.
            miniBall = Skills.CreateSkillDef(new SkillDefInfo { skillName = "NarutoShippudenLinkMiniBijuu", skillNameToken = prefix + "LINK_MINI_NAME",
                skillDescriptionToken = prefix + "LINK_MINI_DESCRIPTION", skillIcon = Icon("texLinkMiniIcon", "texKuramaRasenranganIcon"),
                activationState = new SerializableEntityStateType(typeof(LinkMiniForm)), activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.PrioritySkill, baseRechargeInterval = LinkStaticValues.miniCooldown, baseMaxStock = LinkStaticValues.miniCharges, rechargeStock = 1, requiredStock = 1, stockToConsume = 1, isCombatSkill = true, mustKeyPress = true, cancelSprintingOnActivation = false });
            kuramaHead = Skills.CreateSkillDef(new SkillDefInfo { skillName = "NarutoShippudenLinkHead", skillNameToken = prefix + "LINK_HEAD_NAME",
                skillDescriptionToken = prefix + "LINK_HEAD_DESCRIPTION", skillIcon = Icon("texLinkHeadIcon", "texKuramaFlashIcon"),
                activationState = new SerializableEntityStateType(typeof(LinkHeadGuard)), activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.PrioritySkill, baseRechargeInterval = LinkStaticValues.headCooldown, baseMaxStock = 1, isCombatSkill = true, mustKeyPress = true, cancelSprintingOnActivation = true });
            bijuu = Skills.CreateSkillDef<LinkBijuuSkillDef>(new SkillDefInfo { skillName = "NarutoShippudenLinkBijuu", skillNameToken = prefix + "LINK_BIJUU_NAME",
                skillDescriptionToken = prefix + "LINK_BIJUU_DESCRIPTION", skillIcon = Icon("texLinkBijuuIcon", "texKuramaRasenkyuganIcon"),
                activationState = new SerializableEntityStateType(typeof(LinkBijuuCharge)), activationStateMachineName = "Weapon",
                interruptPriority = InterruptPriority.PrioritySkill, baseRechargeInterval = LinkStaticValues.bijuuCooldown, baseMaxStock = 1, isCombatSkill = true, mustKeyPress = true, cancelSprintingOnActivation = true });
            // The fallback is null, so if this sprite is absent no combo icon exists and the skill
            // always shows its base icon.
            bijuu.comboIcon = Icon("texLinkBijuuComboIcon", null);
        }

        static void AddStates()
        {
            // Registers all eleven Link states, including those entered only from another state,
            // such as LinkCombo and LinkAirBlow from LinkPrimary.
            Content.AddEntityState(typeof(LinkPrimary));
            Content.AddEntityState(typeof(LinkCombo));
            Content.AddEntityState(typeof(LinkAirBlow));
            Content.AddEntityState(typeof(LinkMiniBall));
            Content.AddEntityState(typeof(LinkMiniForm));
            Content.AddEntityState(typeof(LinkMiniDash));
            Content.AddEntityState(typeof(LinkMiniStrike));
            Content.AddEntityState(typeof(LinkMiniRecoil));
            Content.AddEntityState(typeof(LinkHeadGuard));
            Content.AddEntityState(typeof(LinkBijuuCharge));
            Content.AddEntityState(typeof(LinkBijuuFire));
        }

        static void CreateEffects()
        {
            headPrefab = bundle.LoadAsset<GameObject>("KuramaHead");
            if (headPrefab)
            {
                foreach (Renderer r in headPrefab.GetComponentsInChildren<Renderer>(true))
                {
                    // A renderer with no material gets null written back. Only converted materials
                    // are changed below.
                    Material converted = r.sharedMaterial ? Materials.ConvertDefaultShaderToHopoo(r.sharedMaterial) : null;
                    // Eye renderers keep the plain converted material. All other renderers get the
                    // Link look on top of it.
                    if (converted && !r.name.Contains("Eyes"))
                    {
                        converted = KuramaLook.LinkMaterial(converted, true);
                    }
                    if (converted)
                    {
                        // Both floats are set on every converted material, eyes included.
                        converted.SetFloat("_Cull", 2f);
                        converted.SetFloat("_Fade", 0.7f);
                    }
                    r.sharedMaterial = converted;
                }
            }
            else
            {
                // The effects and projectiles below are still built without the head. headPrefab
                // stays null.
                Log.Error("the Kurama Link Mode: no KuramaHead in the bundle");
            }
            // The burst is destroyed after 3 seconds and the flight effect after 6.
            miniBurstEffect = Effect<LinkMiniBurstLook>("NarutoShippudenLinkMiniBurst", 3f);
            bijuuFlightEffect = Effect<LinkBijuuFlightLook>("NarutoShippudenLinkBijuuFlight", 6f);
            // Only the quick ball bursts. The mini ball hits through LinkMiniImpact instead.
            miniProjectile = BallProjectile("NarutoShippudenLinkMiniBijuu", LinkStaticValues.miniBallRadius, LinkStaticValues.miniSpeed, LinkStaticValues.miniRange, false);
            quickProjectile = BallProjectile("NarutoShippudenLinkQuickBijuu", LinkStaticValues.bijuuQuickRadius, LinkStaticValues.bijuuQuickSpeed, LinkStaticValues.bijuuRange, true);
        }

        static GameObject Effect<T>(string name, float lifetime) where T : MonoBehaviour
        {
            // An empty scene object is cloned into a prefab and the scene copy destroyed, which
            // leaves only the prefab.
            GameObject source = new GameObject(name);
            // false keeps this clone out of network registration. The effect gets its own
            // NetworkIdentity below.
            GameObject effect = PrefabAPI.InstantiateClone(source, name, false);
            Object.Destroy(source);
            effect.AddComponent<DestroyOnTimer>().duration = lifetime;
            effect.AddComponent<NetworkIdentity>();
            var attributes = effect.AddComponent<VFXAttributes>();
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            attributes.DoNotPool = true;
            var component = effect.AddComponent<EffectComponent>();
            // EffectData scale and referenced transforms do not size or move the effect. The
            // spawned object keeps its spawn pose.
            component.applyScale = false;
            component.parentToReferencedTransform = false;
            component.positionAtReferencedTransform = false;
            effect.AddComponent<T>();
            // Registered as an effect def so EffectManager can spawn it from this prefab.
            Content.CreateAndAddEffectDef(effect);
            return effect;
        }

        static GameObject BallProjectile(string name, float radius, float speed, float range, bool bursts)
        {
            GameObject ghost = new GameObject(name + "Ghost");
            GameObject ballGhost = PrefabAPI.InstantiateClone(ghost, name + "Ghost", false);
            Object.Destroy(ghost);
            // Ghost size comes from LinkBallLook's radius rather than the projectile's scale.
            ballGhost.AddComponent<ProjectileGhostController>().inheritScaleFromProjectile = false;
            ballGhost.AddComponent<LinkBallLook>().radius = radius;
            var vfxAttributes = ballGhost.AddComponent<VFXAttributes>();
            vfxAttributes.DoNotPool = true;
            vfxAttributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            // Loaded synchronously during Init, which blocks until the asset arrives.
            GameObject fireballPrefab = Addressables.LoadAssetAsync<GameObject>(RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_LemurianBruiser.LemurianBigFireball_prefab).WaitForCompletion();
            if (!fireballPrefab)
            {
                Log.Error("the Kurama Link Mode: no Elder Lemurian fireball to build its Tailed Beast Balls on");
                // Returns after the ghost prefab is already built. The caller's projectile field
                // then stays null.
                return null;
            }
            // Unlike the ghost, this clone is registered for networking, since the projectile
            // itself is spawned over the network.
            GameObject ball = PrefabAPI.InstantiateClone(fireballPrefab, name, true);
            var ballController = ball.GetComponent<ProjectileController>();
            if (ballController)
            {
                ballController.ghostPrefab = ballGhost;
                // Looks up whichever of the two fields ProjectileController has and sets it to an
                // empty asset reference, beside the direct ghostPrefab above. If neither field
                // exists, the step is skipped.
                FieldInfo ghostField = typeof(ProjectileController).GetField("ghostPrefabAddress")
                    ?? typeof(ProjectileController).GetField("ghostPrefabReference");
                ghostField?.SetValue(ballController, new AssetReferenceT<GameObject>(string.Empty));
                ballController.procCoefficient = 1f;
            }
            // Strips the fireball's single-target impact and its lava pools from the clone and its
            // children, so only the impact set up below decides hits.
            foreach (ProjectileSingleTargetImpact childImpact in ball.GetComponentsInChildren<ProjectileSingleTargetImpact>(true))
            {
                Object.DestroyImmediate(childImpact, true);
            }
            foreach (ProjectileDotZone lavaPool in ball.GetComponentsInChildren<ProjectileDotZone>(true))
            {
                Object.DestroyImmediate(lavaPool, true);
            }
            // Flight time from range over speed. For example, a range of 60 at a speed of 30 gives
            // 2 seconds.
            float life = range / speed;
            var explosion = ball.GetComponent<ProjectileImpactExplosion>();
            if (bursts)
            {
                if (!explosion)
                {
                    explosion = ball.AddComponent<ProjectileImpactExplosion>();
                }
                // Every bursting ball uses the same blast radius. The radius parameter only sizes
                // the look and the collider.
                explosion.blastRadius = LinkStaticValues.bijuuQuickBlastRadius;
                explosion.blastDamageCoefficient = 1f;
                explosion.blastProcCoefficient = 1f;
                explosion.falloffModel = BlastAttack.FalloffModel.None;
                explosion.destroyOnEnemy = true;
                explosion.destroyOnWorld = true;
                explosion.impactOnWorld = true;
                // With both destroy flags set and no timer after impact, the ball explodes on its
                // first contact or when its lifetime ends.
                explosion.timerAfterImpact = false;
                explosion.lifetime = life;
                explosion.fireChildren = false;
                explosion.childrenProjectilePrefab = null;
                explosion.applyDot = false;
                // Uses the Four Tails explosion when it exists, otherwise the rasen shuriken
                // blast.
                explosion.explosionEffect = FourTailsContent.explosionEffect ? FourTailsContent.explosionEffect : ShippudenAssets.rasenShurikenBlastEffect;
                explosion.impactEffect = null;
                explosion.blastImpactEffect = ShippudenAssets.hitSparkEffect;
                explosion.explosionSoundString = string.Empty;
            }
            else
            {
                if (explosion)
                {
                    // The mini ball loses the fireball's explosion entirely, leaving
                    // LinkMiniImpact to handle its hits.
                    Object.DestroyImmediate(explosion, true);
                }
                ball.AddComponent<LinkMiniImpact>();
            }
            var simple = ball.GetComponent<ProjectileSimple>();
            if (simple)
            {
                simple.desiredForwardSpeed = speed;
                // The bursting ball flies half a second past its explosion timer, so the explosion
                // lifetime ends first. For example, with a 2 second life it explodes at 2 seconds,
                // and ProjectileSimple would only end it at 2.5.
                simple.lifetime = life + (bursts ? 0.5f : 0f);
            }
            var collider = ball.GetComponent<SphereCollider>();
            if (collider)
            {
                // Never shrinks the fireball's collider. A radius of 1 over a 0.5 collider gives
                // 1, while a smaller radius leaves the collider as it was.
                collider.radius = Mathf.Max(collider.radius, radius);
            }
            var projectileDamage = ball.GetComponent<ProjectileDamage>();
            if (projectileDamage)
            {
                // Tags the damage with the skill slot: special for the quick ball, secondary for
                // the mini ball.
                projectileDamage.damageType = bursts ? DamageTypeCombo.GenericSpecial : DamageTypeCombo.GenericSecondary;
            }
            Content.AddProjectilePrefab(ball);
            return ball;
        }
    }

    /// <summary>
    /// A skill def whose icon switches to comboIcon while the body's LinkTracker reports Linkable.
    /// </summary>
    public class LinkBijuuSkillDef : RoR2.Skills.SkillDef
    {
        public Sprite comboIcon;

        public override Sprite GetCurrentIcon(RoR2.GenericSkill skillSlot)
        {
            // A missing slot, body or tracker gives a null tracker, and with it the base icon.
            var tracker = skillSlot && skillSlot.characterBody ? skillSlot.characterBody.GetComponent<LinkTracker>() : null;
            return comboIcon && tracker && tracker.Linkable ? comboIcon : base.GetCurrentIcon(skillSlot);
        }
    }

    /// <summary>
    /// Each name is a getter, so it is recomputed on every read rather than fixed at load.
    /// </summary>
    public static class LinkSounds
    {
        public static string headRoar => StormVoice.Sfx(NarutoSfx.LinkHeadRoar, "Play_lemurianBruiser_spawn");
        public static string biteHit => StormVoice.Sfx(NarutoSfx.LinkBiteHit, "Play_loader_R_variant_slam");
        public static string bijuuForm => StormVoice.Sfx(NarutoSfx.LinkBijuuForm, "Play_mage_m2_charge");
        public static string bijuuFull => StormVoice.Sfx(NarutoSfx.LinkBijuuFull, "Play_item_proc_igniteOnKill");
        public static string bijuuCry => StormVoice.Sfx(NarutoSfx.LinkBijuuCry, "Play_beetle_queen_spawn");
        public static string bijuuThrow => StormVoice.Sfx(NarutoSfx.LinkBijuuThrow, "Play_huntress_m2_throw");
    }

    /// <summary>The Primary: the ground chain when grounded, the aerial swings in the air.</summary>
    public class LinkPrimary : BaseSkillState, RoR2.Skills.SteppedSkillDef.IStepSetter, IFormState
    {
        /// <summary>
        /// Set by the stepped skill def through SetStep, and written and read by the serializers
        /// below, so the chosen ground step travels with the state.
        /// </summary>
        public int step;
        public void SetStep(int i) => step = i;
        public override void OnEnter()
        {
            base.OnEnter();
            // Only the authority chooses the follow-up state. On other machines this state does
            // nothing past base.OnEnter.
            if (!isAuthority)
            {
                return;
            }
            if (isGrounded)
            {
                outer.SetNextState(new LinkCombo { swingIndex = step });
            }
            else
            {
                AirChain chain = AirChain.Get(gameObject);
                // The hit count picks the swing before it is increased, so successive air presses
                // cycle 0, 1, 2, 0, 1.
                outer.SetNextState(new LinkAirBlow { swingIndex = chain.hits % 3 });
                chain.hits++;
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
        public override void OnSerialize(NetworkWriter writer) { base.OnSerialize(writer); writer.Write(step); }
        public override void OnDeserialize(NetworkReader reader) { base.OnDeserialize(reader); step = reader.ReadInt32(); }
    }

    /// <summary>Kurama's five-strike chain on the ground, the fifth the crush.</summary>
    public class LinkCombo : BaseMeleeAttack, IFormState
    {
        /// <summary>
        /// Animator states for each step. The hit window arrays below share the same index.
        /// </summary>
        static readonly string[] states = { "LinkCombo1", "LinkCombo2", "LinkCombo3", "LinkCombo4", "LinkCombo5" };
        /// <summary>
        /// Fractions of the swing's duration where the hitbox opens and closes. For example, the
        /// fifth swing opens at 0.12/0.68, about 0.18, and closes at 0.48/0.68, about 0.71.
        /// </summary>
        static readonly float[] hitStarts = { 0.25f, 0.25f, 1f / 11f, 1f / 11f, 0.12f / 0.68f };
        static readonly float[] hitEnds = { 0.50f, 0.55f, 10f / 11f, 0.65f / 1.1f, 0.48f / 0.68f };
        Vector3 lunge;
        /// <summary>
        /// The clamp keeps any swingIndex within 0 to 4. An index of 7 plays the crush.
        /// </summary>
        int step => Mathf.Clamp(swingIndex, 0, 4);
        bool finisher => step == 4;
        public override void OnEnter()
        {
            if (isAuthority)
            {
                // The lunge is computed only on the authority. Elsewhere it stays zero, and
                // FixedUpdate returns early there anyway.
                lunge = AirFollow.Lunge(characterBody, GetAimRay(), GetTeam(), LinkStaticValues.comboLungeRange, LinkStaticValues.comboLungeAngle, LinkStaticValues.comboLungeStop, LinkStaticValues.comboLungeMax);
            }
            // Flattened so the lunge never lifts or drops the body.
            lunge.y = 0f;
            hitboxGroupName = finisher ? "LinkCrushGroup" : "UzumakiWideGroup";
            damageType = DamageTypeCombo.GenericPrimary;
            if (finisher)
            {
                // Only the finisher adds the Silent bit to its damage type.
                damageType.damageType |= DamageType.Silent;
            }
            damageCoefficient = LinkStaticValues.comboDamageCoefficients[step];
            procCoefficient = 1f;
            pushForce = finisher ? 0f : 300f; // the crush flings through the overlap's force vector instead
            bonusForce = Vector3.zero;
            baseDuration = LinkStaticValues.comboDurations[step];
            attackStartPercentTime = hitStarts[step];
            attackEndPercentTime = hitEnds[step];
            earlyExitPercentTime = finisher ? 0.8f : 0.62f;
            hitStopDuration = finisher ? 0.08f : 0.035f;
            attackRecoil = finisher ? 1f : 0.4f;
            hitHopVelocity = 4f;
            swingSoundString = finisher ? FourTailsSounds.clawBigSwing : ShippudenSounds.comboSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = ShippudenAssets.swingEffect;
            hitEffectPrefab = ShippudenAssets.hitSparkEffect;
            impactSound = finisher ? ShippudenAssets.comboFinisherHitSoundEvent.index : ShippudenAssets.comboHitSoundEvent.index;
            playbackRateParam = "Roll.playbackRate";
            // Every field above is assigned before base.OnEnter, so the base state starts from
            // them.
            base.OnEnter();
            StormVoice.Say(gameObject, finisher ? NarutoVoiceLines.LinkFinisher : NarutoVoiceLines.Grunt, finisher ? 1f : 0.3f, finisher);
        }
        protected override void PlayAttackAnimation() => PlayCrossfade("FullBody, Override", states[step], "Roll.playbackRate", duration, 0.05f);
        protected override void ModifyOverlapAttack(OverlapAttack attack)
        {
            base.ModifyOverlapAttack(attack);
            if (finisher)
            {
                // For example, a forward of (0,0,1) plus (0,0.3,0) normalizes to about
                // (0,0.29,0.96), giving a force of roughly 402 up and 1341 forward.
                attack.forceVector = (FourDamage.Forward(this, characterDirection) + Vector3.up * 0.3f).normalized * 1400f;
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority || !characterMotor || inHitPause)
            {
                return;
            }
            // Spreads the lunge over the wind-up before the hitbox opens. Each tick adds lunge
            // times dt over lungeTime: with a duration of 0.8 and a start of 0.25, that is 0.2
            // seconds, or ten 0.02-second ticks each adding a tenth. Hit pause returns early and
            // delays the rest.
            float lungeTime = duration * attackStartPercentTime;
            if (lunge != Vector3.zero && stopwatch < lungeTime) characterMotor.rootMotion += lunge * (Time.fixedDeltaTime / lungeTime);
        }
    }

    /// <summary>Kurama's three aerial swings.</summary>
    public class LinkAirBlow : BaseMeleeAttack, IFormState
    {
        static readonly string[] states = { "LinkAir1", "LinkAir2", "LinkAir3" };
        static readonly float[] hitStarts = { 0.10f / 0.35f, 0.25f / 1.25f, 0.48f / 0.88f };
        static readonly float[] hitEnds = { 0.50f, 0.75f, 0.68f / 0.88f };
        Vector3 lunge;
        /// <summary>
        /// Fetched only on the authority. On other machines it stays null, so Struck is skipped.
        /// </summary>
        AirChain chain;
        public override void OnEnter()
        {
            if (isAuthority)
            {
                lunge = AirFollow.Lunge(characterBody, GetAimRay(), GetTeam(), 10f, 25f, 2f, 5f);
                chain = AirChain.Get(gameObject);
            }
            // Clamped to the three swings, so the arrays below are never read out of range.
            int beat = Mathf.Clamp(swingIndex, 0, 2);
            hitboxGroupName = "FourAirGroup";
            damageType = DamageTypeCombo.GenericPrimary;
            damageCoefficient = LinkStaticValues.airDamageCoefficient;
            procCoefficient = 1f;
            pushForce = 200f;
            bonusForce = Vector3.zero;
            baseDuration = LinkStaticValues.airDurations[beat];
            attackStartPercentTime = hitStarts[beat];
            attackEndPercentTime = hitEnds[beat];
            // Ends the swing 0.1 after its hit window closes, capped at 0.85. Beat 0 exits at 0.6,
            // and beats 1 and 2 both reach the 0.85 cap.
            earlyExitPercentTime = Mathf.Min(0.85f, hitEnds[beat] + 0.1f);
            hitStopDuration = 0.035f;
            attackRecoil = 0.4f;
            hitHopVelocity = 6f;
            swingSoundString = ShippudenSounds.comboSwing;
            hitSoundString = "";
            muzzleString = "SwingCenter";
            swingEffectPrefab = ShippudenAssets.swingEffect;
            hitEffectPrefab = ShippudenAssets.hitSparkEffect;
            impactSound = ShippudenAssets.comboHitSoundEvent.index;
            playbackRateParam = "Roll.playbackRate";
            base.OnEnter();
            // Only the third swing speaks the KuramaAir line. The first two just grunt.
            if (beat == 2)
            {
                StormVoice.Say(gameObject, NarutoVoiceLines.KuramaAir, 0.6f, false);
            }
            else
            {
                StormVoice.Say(gameObject, NarutoVoiceLines.Grunt, 0.25f, false);
            }
        }
        protected override void PlayAttackAnimation() => PlayCrossfade("FullBody, Override", states[Mathf.Clamp(swingIndex, 0, 2)], "Roll.playbackRate", duration, 0.05f);
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Grounded bodies skip the air hold entirely.
            if (!isAuthority || !characterMotor || characterMotor.isGrounded || inHitPause)
            {
                return;
            }
            // The lunge covers the first 30 percent of the swing's duration.
            float lungeTime = duration * 0.3f;
            bool lungeActive = lunge != Vector3.zero && stopwatch < lungeTime;
            if (lungeActive)
            {
                characterMotor.rootMotion += lunge * (Time.fixedDeltaTime / lungeTime);
            }
            else if (!chain || !chain.Striking(0.6f))
            {
                return;
            }
            Vector3 v = characterMotor.velocity;
            // During the lunge the body cannot move downward. During the striking hold it falls no
            // faster than 2 units per second.
            v.y = Mathf.Max(v.y, lungeActive ? 0f : -2f);
            characterMotor.velocity = v;
        }
        protected override void OnHitEnemyAuthority()
        {
            base.OnHitEnemyAuthority();
            if (chain)
            {
                // Each hit the authority lands is reported to the body's shared AirChain.
                chain.Struck();
            }
        }
    }

}
