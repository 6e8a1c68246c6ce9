/*
 * On the server, a utility-skill cast by the item holder, when off cooldown, gathers the holder
 * and every living teammate within range. Each of them gets as many stacks of the timed cloak buff
 * as the item level, plus a burst effect and one sound. The stat hook reads each body's buff count
 * to grant armor, speed, regen and, at three stacks, damage. When a body gains its first stack, a
 * Look component is added for the aura and tinted overlay. That component removes itself, with a
 * steam puff, once the buff ends or the holder dies.
 */
using HG;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using R2API;
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Items
{
    // Shared Chakra. Casting the utility skill coats the holder and every living ally
    // in range with a timed cloak buff, one stack per item level, on a cooldown.
    //
    // The item's logic runs server-side. The cloak itself is a buff rather than an
    // entity; its look is Kurama's aura plus an orange-tinted overlay on the model.
    public static class SharedChakraItem
    {
        public const float cooldown = 10f;
        public const float radius = 25f;

        // Per stack, 1 to 3. The third one arms the damage.
        private static readonly float[] duration = { 5f, 8f, 8f };
        /// <summary>
        /// Both arrays are indexed by level minus one. Levels 2 and 3 share the same values here,
        /// so the third level differs only in its damage bonus.
        /// </summary>
        private static readonly float[] armor = { 30f, 50f, 50f };

        private const float moveSpeed = 0.2f;
        private const float regen = 0.02f;
        private const float damage = 0.25f;
        /// <summary>
        /// Size divides a body's radius by this value and clamps the result to 0.8–3. A 1.0 radius
        /// gives 2, a 0.3 radius gives 0.8, and a 2.0 radius is capped at 3.
        /// </summary>
        private const float referenceRadius = 0.5f;

        public static BuffDef cloakBuff;

        private static Material overlayMaterial;
        private static NetworkSounds burstSound;

        public class Behavior : CharacterBody.ItemBehavior
        {
            /// <summary>
            /// The fixed time at which the next share is allowed. It starts at 0, so the first cast
            /// always goes through.
            /// </summary>
            private float ready;
            /// <summary>
            /// Records whether Start subscribed, so OnDestroy only unsubscribes what was added.
            /// </summary>
            private bool hooked;

            /// <summary>
            /// Stacks past three act as three, which also keeps the duration and armor indexes in
            /// range.
            /// </summary>
            private int Level => Mathf.Clamp(stack, 1, 3);

            private void Start()
            {
                // Server only: the cast is seen through the skill activation event.
                if (!NetworkServer.active || !body)
                {
                    return;
                }
                body.onSkillActivatedServer += OnSkillActivated;
                hooked = true;
            }

            private void OnSkillActivated(GenericSkill skill)
            {
                // Only the utility slot counts. For example, a cast at 12 s sets ready to 22 s, so
                // a cast at 20 s is ignored.
                if (!body || !skill || !body.skillLocator || skill != body.skillLocator.utility || Time.fixedTime < ready)
                {
                    return;
                }
                // The cooldown starts before targets are gathered, so it is spent even when the
                // holder is the only target.
                ready = Time.fixedTime + cooldown;
                Share();
            }

            // Clears first, then applies, rather than re-applying over a full set,
            // so a fresh coat replaces one still draining.
            private void Share()
            {
                // A body without a team component gathers allies from the player team.
                TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player;
                List<CharacterBody> targets = new List<CharacterBody>();
                foreach (TeamComponent t in TeamComponent.GetTeamMembers(team))
                {
                    CharacterBody mate = t ? t.body : null;
                    if (!mate || !mate.healthComponent || !mate.healthComponent.alive)
                    {
                        continue;
                    }
                    // The holder is always included. Others are compared by squared distance: an
                    // ally 20 m away gives 400, which is under 625, so it is kept.
                    if (mate != body && (mate.corePosition - body.corePosition).sqrMagnitude > radius * radius)
                    {
                        continue;
                    }
                    targets.Add(mate);
                }

                float duration = SharedChakraItem.duration[Level - 1];
                foreach (CharacterBody mate in targets)
                {
                    // Clearing first means a higher-level cast replaces a weaker coat outright
                    // rather than mixing stacks with different remaining times.
                    mate.ClearTimedBuffs(cloakBuff);
                    // Level separate timed stacks are added, each with the full duration; the
                    // stack count is what OnGetStatCoefficients reads as the cloak level.
                    for (int i = 0; i < Level; i++)
                    {
                        mate.AddTimedBuff(cloakBuff, duration);
                    }
                    if (KuramaContent.enterBurstEffect)
                    {
                        EffectManager.SpawnEffect(KuramaContent.enterBurstEffect, new EffectData
                        {
                            origin = mate.footPosition,
                            scale = 2f * Size(mate)
                        }, true);
                    }
                }
                if (burstSound)
                {
                    // The sound plays once at the holder, not once per target.
                    EffectManager.SimpleSoundEffect(burstSound.index, body.corePosition, true);
                }
            }

            private void OnDestroy()
            {
                if (hooked && body)
                {
                    // Unsubscribes so the body's event no longer calls into a destroyed behavior.
                    body.onSkillActivatedServer -= OnSkillActivated;
                }
            }
        }

        public static void Init(AssetBundle bundle)
        {
            Sprite icon = bundle.LoadAsset<Sprite>("texNarutoShippudenSharedChakraBuffIcon");
            if (!icon)
            {
                // Falls back to the Kurama transform icon when the bundle lacks the dedicated buff
                // icon.
                icon = bundle.LoadAsset<Sprite>("texKuramaTransformIcon");
            }
            cloakBuff = Content.CreateAndAddBuff("NarutoShippudenSharedChakra", icon, KuramaContent.gold, true, false);
            burstSound = Content.CreateAndAddNetworkSounds(KuramaSounds.transform);
            overlayMaterial = OverlayMaterial();

            RecalculateStatsAPI.GetStatCoefficients += OnGetStatCoefficients;

            // The look is added when the buff first lands on a body.
            On.RoR2.CharacterBody.OnBuffFirstStackGained += (orig, self, buffDef) =>
            {
                orig(self, buffDef);
                // Adds at most one Look per body, and only after the original handler has run.
                if (buffDef == cloakBuff && self && !self.GetComponent<Look>())
                {
                    self.gameObject.AddComponent<Look>();
                }
            };
        }

        /// <summary>
        /// Visual companion to the buff on one body. It builds the aura and overlay in Start and
        /// tears them down in OnDestroy.
        /// </summary>
        public class Look : MonoBehaviour
        {
            private CharacterBody body;
            private GameObject aura;
            private TemporaryOverlayInstance overlay;

            private void Start()
            {
                body = GetComponent<CharacterBody>();
                if (!body)
                {
                    Destroy(this);
                    return;
                }
                if (KuramaContent.auraPrefab)
                {
                    // Parented to the body so the aura follows it, and scaled by Size so larger
                    // bodies get a larger aura.
                    aura = Instantiate(KuramaContent.auraPrefab, body.transform);
                    aura.transform.position = body.corePosition;
                    aura.transform.localScale = Vector3.one * Size(body);
                }

                Transform model = body.modelLocator ? body.modelLocator.modelTransform : null;
                CharacterModel cm = model ? model.GetComponent<CharacterModel>() : null;
                if (cm && overlayMaterial)
                {
                    overlay = TemporaryOverlayManager.AddOverlay(model.gameObject);
                    overlay.originalMaterial = overlayMaterial;
                    // With alpha animation off, the overlay's lifetime is left entirely to this
                    // component's OnDestroy.
                    overlay.animateShaderAlpha = false;
                    overlay.AddToCharacterModel(cm);
                }
            }

            private void Update()
            {
                // Polled every frame. Destroying the component here is what triggers the cleanup
                // in OnDestroy.
                if (!body || !cloakBuff || !body.HasBuff(cloakBuff) || !body.healthComponent || !body.healthComponent.alive)
                {
                    Destroy(this);
                }
            }

            private void OnDestroy()
            {
                if (aura)
                {
                    foreach (ParticleSystem ps in aura.GetComponentsInChildren<ParticleSystem>())
                    {
                        // Particles stop emitting but those already live can finish, and the aura
                        // object itself is destroyed a second later.
                        ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                    }
                    Destroy(aura, 1f);
                }
                overlay?.Destroy();

                // One puff of steam when the cloak sheds, never when the holder died
                // still carrying it.
                if (body && FourTailsContent.steamEffect && body.healthComponent && body.healthComponent.alive)
                {
                    EffectManager.SpawnEffect(FourTailsContent.steamEffect, new EffectData { origin = body.corePosition }, false);
                }
            }
        }

        private static void OnGetStatCoefficients(CharacterBody body, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // A missing buff definition yields level 0, and buff counts above three are capped at
            // three.
            int level = cloakBuff ? Mathf.Min(3, body.GetBuffCount(cloakBuff)) : 0;
            if (level <= 0)
            {
                return;
            }
            args.armorAdd += armor[level - 1];
            args.moveSpeedMultAdd += moveSpeed;
            // Regen scales with the body's own max health: 500 max health adds 10 base regen.
            args.baseRegenAdd += body.maxHealth * regen;
            if (level >= 3)
            {
                // The damage bonus appears only at three stacks, that is, on casts from an item at
                // level 3.
                args.damageMultAdd += damage;
            }
        }

        private static float Size(CharacterBody body)
        {
            return Mathf.Clamp(body.radius / referenceRadius, 0.8f, 3f);
        }

        // A copy of the full-crit overlay, tinted orange.
        private static Material OverlayMaterial()
        {
            Material crit = LegacyResourcesAPI.Load<Material>("Materials/matFullCrit");
            if (!crit)
            {
                return null;
            }
            // Works on a copy, so the tint never changes the shared full-crit material.
            Material material = new Material(crit);
            material.name = "matNarutoShippudenSharedChakraOverlay";
            if (material.HasProperty("_TintColor"))
            {
                material.SetColor("_TintColor", new Color(1f, 0.72f, 0.16f));
            }
            return material;
        }

        public static GameObject PickupModel()
        {
            return NarutoItems.Pickup("NarutoShippudenSharedChakraPickup", ShippudenAssets.rasenganOrbPrefab, 1f);
        }
    }
}
