/*
 * adds an item that fills a Fury meter while its wearer takes damage or scores kills, and turns a
 * full meter into a timed cloak buff. the stat hook reads that buff to grant attack speed, move
 * speed and regen. a per-body Behavior, all of whose game logic runs on the server, holds the
 * meter and the cloak timer, and burns nearby foes at stack two. a damage hook asks that Behavior
 * whether to reject a lethal hit at stack three. whether the cloak is shown is decided in Update
 * from the buff, which drives the aura and the material overlay.
 */
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using Buffs = RoR2.RoR2Content.Buffs;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Items
{
    // a pickup that builds Fury from damage the wearer takes and from kills outside
    // the cloak. a full bar wraps the wearer in the cloak: more attack speed, move
    // speed and regen, with a burst at its start. from the second stack the cloak
    // burns foes around the wearer; at the third a kill extends the cloak and one
    // lethal hit per cloak is survived.
    public static class RedCloakItem
    {
        /// <summary>
        /// for example, a wearer with 200 full combined health who takes 50 damage gains 50/200*2 =
        /// 0.5 Fury, so 100 damage fills the bar.
        /// </summary>
        public const float furyPerHealth = 2f;            // damage taken fills the Fury at two
                                                          // times the wearer's full health
        private const float furyPerKill = 0.05f;
        private const float attackSpeed = 0.4f;
        private const float moveSpeed = 0.4f;
        private const float regen = 0.03f;                // of max health
        private const float burnEvery = 0.5f;
        private const float burnDamage = 1.5f;
        private const float burnProc = 0.2f;
        private const float burnRadius = 8f;
        private const float killExtends = 1f;              // seconds a kill tops the cloak up
        private const float surviveGrace = 1f;             // invincibility on the surviving hit
        /// <summary>
        /// the Fury buff count is floor(fury*10), clamped to 0..9, so the HUD shows tenths of the
        /// bar.
        /// </summary>
        private const int furySteps = 10;                  // the fury HUD count
        private const float auraScale = 1f;
        private const float referenceRadius = 0.5f;
        private const float burstScale = 2.5f;
        /// <summary>
        /// cloak seconds by clamped stack, so stacks above three last 14 s.
        /// </summary>
        private static readonly float[] duration = { 10f, 14f, 14f };
        public static BuffDef furyBuff;
        public static BuffDef cloakBuff;
        private static Material overlayMaterial;
        private static NetworkSounds burstSound;

        public static void Init(AssetBundle bundle)
        {
            furyBuff = Content.CreateAndAddBuff("NarutoShippudenRedCloakFury",
                bundle.LoadAsset<Sprite>("texNarutoShippudenFuryBuffIcon"),
                new Color(1f, 0.45f, 0.15f), true, false);
            cloakBuff = Content.CreateAndAddBuff("NarutoShippudenRedCloak",
                bundle.LoadAsset<Sprite>("texNarutoShippudenRedCloakBuffIcon"),
                new Color(1f, 0.2f, 0.07f), false, false);
            burstSound = Content.CreateAndAddNetworkSounds(NarutoShippudenMod.Survivors.NarutoShippuden.FourTails.FourTailsSounds.burst);
            overlayMaterial = OverlayMaterial();

            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            // each death is passed to the killer's Behavior, if the killer has one; killers
            // without the item are ignored.
            GlobalEventManager.onCharacterDeathGlobal += report =>
                (report != null && report.attackerBody ? report.attackerBody.GetComponent<Behavior>() : null)?.Killed();
            On.RoR2.HealthComponent.TakeDamageProcess += TakeDamageProcess;
        }

        // a cloaked wearer's lethal hit is rejected when the cloak saves it
        private static void TakeDamageProcess(On.RoR2.HealthComponent.orig_TakeDamageProcess orig, HealthComponent self, DamageInfo damageInfo)
        {
            // the check runs before orig, so the saved hit is marked rejected and orig still
            // receives it.
            if (NetworkServer.active && self && self.alive && self.body && damageInfo != null && !damageInfo.rejected
                && cloakBuff && self.body.HasBuff(cloakBuff)
                && self.body.GetComponent<Behavior>() is { } cloak
                && cloak.Saves(self, damageInfo))
                damageInfo.rejected = true;

            orig(self, damageInfo);
        }

        public static GameObject PickupModel()
        {
            return NarutoItems.Pickup("NarutoShippudenRedCloakPickup", FourTailsContent.cocoonPrefab, 1f);
        }

        private static Material OverlayMaterial()
        {
            var baseMaterial = LegacyResourcesAPI.Load<Material>("Materials/matFullCrit");
            if (!baseMaterial)
            {
                Log.Warning("Red Cloak's Fury: no full-crit overlay to tint, the cloak shows only its aura");
                return null;
            }

            // the shared full-crit material is copied before tinting, so the game's own material
            // is left unchanged.
            var material = new Material(baseMaterial);
            material.name = "matNarutoShippudenRedCloakOverlay";
            if (material.HasProperty("_TintColor"))
                material.SetColor("_TintColor", new Color(1f, 0.16f, 0.04f));
            return material;
        }
        private static void OnGetStatCoefficients(CharacterBody body, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (!cloakBuff || !body.HasBuff(cloakBuff))
                return;

            // each value adds 0.4 to its multiplier, so attack speed and move speed rise by 40%;
            // regen adds 3% of max health, so 200 max health gives 6 more base regen.
            args.attackSpeedMultAdd += attackSpeed;
            args.moveSpeedMultAdd += moveSpeed;
            args.baseRegenAdd += body.maxHealth * regen;
        }

        // the Fury fills from damage the wearer takes
        private static void OnServerDamageDealt(DamageReport report)
        {
            // zero or negative damage and reports without a victim body add no Fury.
            if (report == null || !report.victimBody || report.damageDealt <= 0f)
                return;

            var component = report.victimBody.GetComponent<Behavior>();
            if (!component)
                return;

            component.Hurt(report.damageDealt);
        }

        private static float Size(CharacterBody body)
        {
            // scales visuals by body radius against 0.5, clamped to 0.8..3; for example, radius 1
            // gives 2 and radius 0.2 gives 0.8.
            return Mathf.Clamp(body.radius / referenceRadius, 0.8f, 3f);
        }

        public class Behavior : CharacterBody.ItemBehavior
        {
            /// <summary>
            /// fury is the bar's fraction, from 0 up to but not including 1; cloakLeft is the
            /// server's own count of the cloak's remaining seconds, used when a kill extends it.
            /// </summary>
            private float fury;
            private float cloakLeft;
            private float burnTimer;
            /// <summary>
            /// saved marks the one survived hit of the current cloak; shown tracks whether the aura
            /// and overlay are on for this instance.
            /// </summary>
            private bool saved;
            private bool shown;
            private GameObject aura;
            private TemporaryOverlayInstance overlay;

            // damage only fills the Fury while the cloak is down
            public void Hurt(float damage)
            {
                if (!NetworkServer.active || !body || !furyBuff || !cloakBuff || body.HasBuff(cloakBuff))
                    return;

                var health = body.healthComponent;
                // a dead wearer or zero full health adds nothing, which also prevents a divide by
                // zero below.
                if (!health || !health.alive || health.fullCombinedHealth <= 0f)
                    return;

                AddFury(damage / health.fullCombinedHealth * furyPerHealth);
            }

            private void AddFury(float amount)
            {
                fury += amount;
                // reaching 1 empties the bar and starts the cloak; any overshoot past 1 is
                // dropped, not carried over.
                if (fury >= 1f)
                {
                    fury = 0f;
                    Cloak();
                }

                body.SetBuffCount(furyBuff.buffIndex, Mathf.Clamp(Mathf.FloorToInt(fury * furySteps), 0, furySteps - 1));
            }

            private int Level => Mathf.Clamp(stack, 1, 3);

            // kills outside the cloak charge the Fury; inside it, at three stacks,
            // each one extends the cloak
            public void Killed()
            {
                if (!NetworkServer.active || !body || !furyBuff || !cloakBuff)
                    return;

                if (!body.HasBuff(cloakBuff))
                {
                    AddFury(furyPerKill);
                    return;
                }

                // at lower stacks a kill during the cloak does nothing.
                if (Level >= 3)
                {
                    cloakLeft += killExtends;
                    // the timed buff is replaced, not stacked; for example, 6 s left plus a kill
                    // leaves one 7 s cloak.
                    body.ClearTimedBuffs(cloakBuff);
                    body.AddTimedBuff(cloakBuff, cloakLeft);
                }
            }

            // at three stacks, the first lethal hit during a cloak is survived
            public bool Saves(HealthComponent health, DamageInfo damageInfo)
            {
                // hits carrying the IgniteOnHit flag are never saved, and only one hit per cloak
                // can be.
                if (Level < 3 || saved || damageInfo.damageType.damageType.HasFlag(DamageType.IgniteOnHit))
                    return false;

                float damage = damageInfo.damage;
                if (!damageInfo.damageType.damageType.HasFlag(DamageType.BypassArmor))
                {
                    // TakeDamage's own armour maths
                    float armor = body.armor;
                    // for example, armour 50 scales damage by 100/150, about 0.67, and armour -50
                    // scales it by 2 - 100/150, about 1.33.
                    damage *= armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
                }

                // the hit is only rejected if the estimated damage would take combined health to
                // zero or below.
                if (health.combinedHealth - damage > 0f)
                    return false;

                saved = true;
                // the short invincibility covers hits that arrive right after the saved one.
                body.AddTimedBuff(Buffs.HiddenInvincibility, surviveGrace);

                // the save burst is 1.5 times the size of the cloak's opening burst.
                if (FourTailsContent.burstEffect)
                    EffectManager.SpawnEffect(FourTailsContent.burstEffect, new EffectData()
                    {
                        origin = body.corePosition,
                        scale = burstScale * Size(body) * 1.5f
                    }, true);

                return true;
            }

            private void FixedUpdate()
            {
                if (!NetworkServer.active || !body || !cloakBuff || !body.HasBuff(cloakBuff))
                    return;

                // the countdown runs only while the buff is present, mirroring the timed buff so
                // kills can extend it from the right value.
                cloakLeft -= Time.fixedDeltaTime;

                if (Level < 2)
                    return;

                burnTimer -= Time.fixedDeltaTime;
                // the burn timer starts at zero and carries over between cloaks, so the first burn
                // of a cloak fires on its first step.
                if (burnTimer > 0f || !body.teamComponent)
                    return;

                // every half second, foes within 8 units take 1.5x the wearer's damage, unaffected
                // by distance.
                burnTimer = burnEvery;
                new BlastAttack
                {
                    attacker = gameObject,
                    inflictor = gameObject,
                    teamIndex = body.teamComponent.teamIndex,
                    position = body.corePosition,
                    radius = burnRadius,
                    baseDamage = body.damage * burnDamage,
                    procCoefficient = burnProc,
                    crit = body.RollCrit(),
                    falloffModel = BlastAttack.FalloffModel.None,
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    damageColorIndex = DamageColorIndex.Bleed,
                    damageType = DamageTypeCombo.Generic
                }.Fire();
            }

            private void Cloak()
            {
                // each new cloak restores the one lethal-hit save.
                saved = false;
                cloakLeft = duration[Level - 1];
                body.AddTimedBuff(cloakBuff, cloakLeft);

                if (burstSound)
                    EffectManager.SimpleSoundEffect(burstSound.index, body.corePosition, true);
                if (FourTailsContent.burstEffect)
                    EffectManager.SpawnEffect(FourTailsContent.burstEffect, new EffectData()
                    {
                        origin = body.corePosition,
                        scale = burstScale * Size(body)
                    }, true);
            }

            private void Update()
            {
                // the test uses only the buff and whether the wearer is alive, so any instance
                // that sees the cloak buff shows the cloak.
                bool active = body && cloakBuff && body.HasBuff(cloakBuff) && body.healthComponent && body.healthComponent.alive;

                if (active && !shown)
                    Show();
                else if (!active && shown)
                    Hide();
            }

            private void Show()
            {
                shown = true;
                if (FourTailsContent.residueAuraPrefab)
                {
                    // the aura is parented to the body so it follows it, then placed on the core
                    // and scaled by Size.
                    aura = Instantiate(FourTailsContent.residueAuraPrefab, body.transform);
                    aura.transform.position = body.corePosition;
                    aura.transform.localScale = Vector3.one * auraScale * Size(body);
                }

                var model = body.modelLocator ? body.modelLocator.modelTransform : null;
                var characterModel = model ? model.GetComponent<CharacterModel>() : null;
                // without a CharacterModel or a tint material, only the aura is shown.
                if (characterModel && overlayMaterial)
                {
                    overlay = TemporaryOverlayManager.AddOverlay(model.gameObject);
                    overlay.originalMaterial = overlayMaterial;
                    overlay.animateShaderAlpha = false;
                    overlay.AddToCharacterModel(characterModel);
                }
            }

            private void Hide()
            {
                shown = false;
                if (aura)
                {
                    // particles stop emitting and the aura is destroyed a second later, so the
                    // visible particles fade instead of vanishing.
                    foreach (var particles in aura.GetComponentsInChildren<ParticleSystem>())
                        particles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                    Destroy(aura, 1f);
                    aura = null;
                }
                if (overlay != null)
                {
                    overlay.Destroy();
                    overlay = null;
                }
            }

            private void OnDestroy()
            {
                // on removal the aura is destroyed at once, with no fade.
                if (aura)
                    Destroy(aura);
                if (overlay != null)
                    overlay.Destroy();

                // the Fury count is cleared so the buff doesn't outlive the item; the meter value
                // is lost with the component.
                if (NetworkServer.active && body && furyBuff)
                    body.SetBuffCount(furyBuff.buffIndex, 0);
            }
        }
    }
}
