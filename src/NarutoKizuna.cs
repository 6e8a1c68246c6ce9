/*
 * Registers the Naruto body with the Kizuna bond system and wires its cross-character reactions.
 * Init loads the charge and dome effects, registers bond parts and their entity states, and hooks
 * partner signals, global damage and death events and a stage-start reset. Signal handlers order
 * shadow clones for partners in range and thread the two characters. On the server, a secondary
 * stun hit raises a throttled Rasengan signal, can trigger a lightning burst with a Sasuke
 * partner, and can trigger a delayed golden burst with a Minato partner. Three timestamp
 * dictionaries throttle these, and all are emptied at each server stage start.
 */
using System.Collections.Generic;
using EntityStates;
using KizunaMod;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Modules.Characters;
using NarutoShippudenMod.Survivors.NarutoShippuden.Bonds;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    internal static class NarutoKizuna
    {
        /// <summary>
        /// Distance at which a sage partner makes a clone's kumite available, compared squared.
        /// </summary>
        private const float frogKumiteRange = 30;
        /// <summary>
        /// Reach for the counter clones ordered by the Sasuke finisher and perfect-dodge handlers.
        /// </summary>
        private const float counterRange = 40;

        /// <summary>
        /// Public so bond parts such as the double Rasengan can spawn it; the lightning burst uses
        /// it too.
        /// </summary>
        public static GameObject domeEffect;
        private static GameObject chargeEffect;

        private const float waterCloneRange = 30;
        private const int waterClones = 2;

        private const float chibakuRange = 30;
        private const float chibakuDelay = 0.45f;

        //Six Paths Sage Mode - 六道仙人
        private const float cloakRange = 40;
        /// <summary>
        /// Damage multiplier that Cloaked applies to a cloaked clone.
        /// </summary>
        private const float cloakDamage = 1.5f;
        /// <summary>
        /// Health multiplier that Cloaked applies to a cloaked clone.
        /// </summary>
        private const float cloakHealth = 2;
        public static BuffDef cloakBuff;

        //lightning - 雷遁
        private const float lightningBurstCoefficient = 2.5f;
        private const float lightningBurstRadius = 8f;
        /// <summary>
        /// Minimum seconds between lightning bursts on the same victim.
        /// </summary>
        private const float lightningBurstInterval = 3f;
        //Minato's golden burst
        private const float goldenBurstDelay = 0.25f;
        /// <summary>
        /// Golden burst damage is the hitter's damage times 4.5 times this share; a damage of 12
        /// gives 12 * 4.5 * 0.75 = 40.5.
        /// </summary>
        private const float goldenBurstShare = 0.75f;
        private const float goldenBurstRadius = 6.05f;
        private const float goldenBurstInterval = 0.6f;

        private const float cloneRasenganReach = 25f;
        /// <summary>
        /// Minimum seconds between Rasengan signals for the same owner.
        /// </summary>
        private const float rasenganToldInterval = 0.5f;

        /// <summary>
        /// Keyed by victim; the other two are keyed by the hitting object and by the owning Naruto
        /// object.
        /// </summary>
        private static readonly Dictionary<HealthComponent, float> lastLightningBurst = new Dictionary<HealthComponent, float>();
        private static readonly Dictionary<GameObject, float> lastGoldenBurst = new Dictionary<GameObject, float>();
        private static readonly Dictionary<GameObject, float> lastRasenganTold = new Dictionary<GameObject, float>();

        public static void Init(AssetBundle assetBundle)
        {
            // The charge effect lasts 1.2s and does not follow its referenced transform.
            chargeEffect = Asset.LoadEffect(assetBundle, "KizunaChargeNaruto");
            if (chargeEffect)
            {
                chargeEffect.GetComponent<DestroyOnTimer>().duration = 1.2f;
                chargeEffect.GetComponent<EffectComponent>().positionAtReferencedTransform = false;
            }

            // applyScale lets each EffectData.scale size the dome; it lasts 1.6s and is never
            // pooled.
            domeEffect = Asset.LoadEffect(assetBundle, "KizunaDome", "", false);
            if (domeEffect)
            {
                domeEffect.GetComponent<EffectComponent>().applyScale = true;
                domeEffect.GetComponent<DestroyOnTimer>().duration = 1.6f;
                domeEffect.GetComponent<VFXAttributes>().DoNotPool = true;
            }

            //only while Naruto has the mod's own body out
            Kizuna.RegisterCharacter("QuaneniaNarutoShippudenBody",
                FormController.Shown, chargeEffect);

            // Each part is registered under a bond name for the Naruto body and also added as an
            // entity state.
            Kizuna.RegisterPart<RasenganChidoriNaruto>("RasenganChidori", "QuaneniaNarutoShippudenBody");
            Kizuna.RegisterPart<RasenTarenganNaruto>("RasenTarengan", "QuaneniaNarutoShippudenBody");
            Kizuna.RegisterPart<TeamSevenFumaNaruto>("TeamSevenFuma", "QuaneniaNarutoShippudenBody");
            Kizuna.RegisterPart<DoubleRasenganNaruto>("DoubleRasengan", "QuaneniaNarutoShippudenBody");
            Content.AddEntityState(typeof(RasenganChidoriNaruto));
            Content.AddEntityState(typeof(RasenTarenganNaruto));
            Content.AddEntityState(typeof(TeamSevenFumaNaruto));
            Content.AddEntityState(typeof(DoubleRasenganNaruto));

            Kizuna.RegisterPart<NineBeastsNaruto>("NineBeasts", "QuaneniaNarutoShippudenBody");
            Kizuna.RegisterPart<ShadowSwapNaruto>("ShadowSwap", "QuaneniaNarutoShippudenBody");
            Content.AddEntityState(typeof(NineBeastsNaruto));
            Content.AddEntityState(typeof(ShadowSwapNaruto));

            Kizuna.RegisterPart<ThousandReflectionsNaruto>("ThousandReflections", "QuaneniaNarutoShippudenBody");
            Content.AddEntityState(typeof(ThousandReflectionsNaruto));
            Kizuna.RegisterPart<WhirlpoolPrisonNaruto>("WhirlpoolPrison", "QuaneniaNarutoShippudenBody");
            Content.AddEntityState(typeof(WhirlpoolPrisonNaruto));

            //home ground - 木ノ葉隠れの里
            NarutoValley.Register();

            // Exposes the clone test under a shared name so other bond code can ask whether a body
            // is a shadow clone.
            Kizuna.RegisterCheck("NarutoShippuden.Clone", ShadowClones.IsClone);
            Kizuna.On("SasukeShippuden.Finisher", OnSasukeFinisher);
            Kizuna.On("SasukeMangekyou.PerfectDodge", OnTakaPerfectDodge);
            Kizuna.On("Minato.AtClone", OnMinatoAtClone);
            Kizuna.On("SasukeRinnegan.Chibaku", OnChibakuTensei);
            // Death hook for clone-gone signals, damage hook for Rasengan follow-ups, and
            // TakeDamageProcess hook for forced crits.
            GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            On.RoR2.HealthComponent.TakeDamageProcess += HealthComponent_TakeDamageProcess;
            // All throttle timestamps are dropped at each server stage start.
            Stage.onServerStageBegin += stage =>
            {
                lastGoldenBurst.Clear();
                lastRasenganTold.Clear();
                lastLightningBurst.Clear();
            };

            cloakBuff = Content.CreateAndAddBuff("NarutoShippudenKuramaCloak", null,
                new Color(1f, 0.55f, 0.1f));
            // The cloak buff is hidden; visibility is handed to ShowWhile with the Kurama cloak.
            cloakBuff.isHidden = true;
            Kizuna.ShowWhile(cloakBuff, Kizuna.KuramaCloak);
            Kizuna.On("Zabuza.WaterCloneBurst", OnWaterCloneBurst);
        }

        /// <summary>
        /// For each Naruto partner within 30 of the burst point, it frees room for two clones and
        /// summons them beside the point.
        /// </summary>
        private static void OnWaterCloneBurst(Kizuna.Signal signal)
        {
            if (!signal.source) return;
            foreach (var naruto in Kizuna.Partners(signal.source, "QuaneniaNarutoShippudenBody"))
            {
                // The range is squared because it is compared with sqrMagnitude.
                if ((naruto.corePosition - signal.point).sqrMagnitude > waterCloneRange * waterCloneRange) continue;

                ShadowClones.MakeRoom(naruto, waterClones);

                for (int i = 0; i < waterClones; i++)
                {
                    // i = 0 gives 90° and i = 1 gives 270°, which places the clones 1.5 units
                    // either side of the point along world x before they are grounded.
                    var spot = Quaternion.Euler(0, 180f * i + 90f, 0) * Vector3.forward * 1.5f;
                    var at = ShadowClones.OnGround(signal.point + spot, 2, 8);
                    var facing = naruto.corePosition - at; facing.y = 0;
                    // Clones face away from Naruto on the flat plane; if they stand almost on top
                    // of him, they face world forward instead.
                    ShadowClones.Summon(naruto, at, Quaternion.LookRotation(facing.sqrMagnitude > 0.01f ? -facing.normalized : Vector3.forward), true);
                }

                Kizuna.Thread(signal.source, naruto);
            }
        }

        /// <summary>
        /// Returns the nearest Six Paths partner within 40 of place, comparing squared distances,
        /// or null if there is none; a partner at an equal distance replaces the earlier one.
        /// </summary>
        public static CharacterBody CloakGiver(CharacterBody naruto, Vector3 place)
        {
            CharacterBody best = null;
            float bestDistance = cloakRange * cloakRange;
            foreach (var body in Kizuna.Partners(naruto, "NarutoSixPathsBody"))
            {
                float distance = (body.corePosition - place).sqrMagnitude;
                if (distance > bestDistance) continue;
                best = body; bestDistance = distance;
            }
            return best;
        }

        /// <summary>
        /// A cloaked clone has twice the health and 1.5 times the damage.
        /// </summary>
        public static void Cloaked(ref float health, ref float damage)
        {
            health *= cloakHealth;
            damage *= cloakDamage;
        }

        public static void WearCloak(CharacterBody clone, CharacterBody sixPaths)
        {
            // Does nothing for a missing clone or a buff that was never created.
            if (!clone || !cloakBuff) return;
            clone.AddBuff(cloakBuff);
            Kizuna.Thread(sixPaths, clone);
        }

        /// <summary>
        /// The source and point are captured now, and the clones are ordered 0.45s later; the
        /// source is checked again then in case it was destroyed.
        /// </summary>
        private static void OnChibakuTensei(Kizuna.Signal signal)
        {
            CharacterBody sasuke = signal.source;
            Vector3 core = signal.point;
            if (!sasuke) return;

            Kizuna.Later(chibakuDelay, () =>
            {
                if (!sasuke) return;
                foreach (var naruto in Kizuna.Partners(sasuke, "QuaneniaNarutoShippudenBody"))
                {
                    ShadowClones.OrderRasenganAt(naruto, core, chibakuRange, core);
                    Kizuna.Thread(sasuke, naruto);
                }
            });
        }

        /// <summary>
        /// Fires only on an electrified victim, only with a Sasuke partner out, and at most once
        /// every 3s per victim.
        /// </summary>
        private static void LightningBurst(CharacterBody naruto, CharacterBody attacker, HealthComponent victim, bool crit)
        {
            CharacterBody target = victim ? victim.body : null;
            if (!target || !Kizuna.Check("SasukeShippuden.Electrified", target)) return;

            //needs the other half out
            var brothers = Kizuna.Partners(naruto, "SasukeShippudenBody");
            if (brothers.Count == 0) return;

            if (lastLightningBurst.TryGetValue(victim, out float lastBurst) && Time.fixedTime - lastBurst < lightningBurstInterval) return;
            lastLightningBurst[victim] = Time.fixedTime;

            Vector3 core = target.corePosition;

            DamageTypeCombo stun = DamageTypeCombo.GenericSpecial;
            stun.damageType |= DamageType.Stun1s;

            // A flat blast of radius 8 at the victim's core for 2.5 times the hitter's damage,
            // with a one-second stun and no knockback.
            new BlastAttack
            {
                attacker = attacker.gameObject,
                inflictor = attacker.gameObject,
                teamIndex = attacker.teamComponent ? attacker.teamComponent.teamIndex : TeamIndex.Player,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = core,
                radius = lightningBurstRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = attacker.damage * lightningBurstCoefficient,
                baseForce = 0,
                crit = crit,
                damageType = stun,
                procCoefficient = 1
            }.Fire();

            var bolt = Kizuna.Shared("SasukeShippuden.Bolt");
            if (bolt)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Four bolts about 90° apart, each jittered by up to 20°, land 6.4 units out
                    // on the ground and are drawn from the core.
                    var spot = Quaternion.Euler(0, i * 90f + UnityEngine.Random.Range(-20f, 20f), 0)
                        * Vector3.forward * lightningBurstRadius * 0.8f;
                    EffectManager.SpawnEffect(bolt, new EffectData
                    {
                        origin = ShadowClones.OnGround(core + spot, 2, 8),
                        start = core,
                        scale = 1,
                    }, true);
                }
            }

            // The dome has scale 4, half the blast radius.
            if (domeEffect) EffectManager.SpawnEffect(domeEffect, new EffectData { origin = core, scale = lightningBurstRadius * 0.5f }, true);
            ShakeEmitter.CreateSimpleShakeEmitter(core, new Wave { amplitude = 2, frequency = 30, cycleOffset = 0 }, 0.3f, lightningBurstRadius * 3, true);

            // Threads only the first Sasuke partner in the list.
            Kizuna.Thread(brothers[0], naruto);
        }

        /// <summary>
        /// Only direct hits that carry Stun1s and come from a secondary skill count as Rasengan
        /// hits; DoT ticks are excluded.
        /// </summary>
        private static void OnServerDamageDealt(DamageReport report)
        {
            if (!NetworkServer.active || report?.damageInfo == null || !report.victimBody || !report.attackerBody) return;

            var damage = report.damageInfo;
            var combo = damage.damageType;
            if ((combo.damageType & DamageType.DoT) != 0 || (combo.damageType & DamageType.Stun1s) == 0
                || (combo.damageSource & DamageSource.Secondary) == 0) return;

            var body = report.attackerBody;
            // A clone's hit is credited to the Naruto that owns it.
            var owner = ShadowClones.IsClone(body) ? OwnerOf(body) : body;
            if (!Kizuna.Is(owner, "QuaneniaNarutoShippudenBody")) return;

            // The actual hitter, clone or Naruto, stays the golden burst's attacker and its
            // throttle key.
            var source = body.gameObject;
            // At most one Rasengan signal per owner every 0.5s.
            if (!lastRasenganTold.TryGetValue(owner.gameObject, out float told) || Time.fixedTime - told >= rasenganToldInterval)
            {
                lastRasenganTold[owner.gameObject] = Time.fixedTime;
                Kizuna.Raise("NarutoShippuden.Rasengan", new Kizuna.Signal
                {
                    source = owner,
                    other = report.victimBody,
                    point = report.victimBody.corePosition
                });
            }

            LightningBurst(owner, body, report.victim, damage.crit);

            // A golden burst needs the victim alive, Minato-marked and a Minato partner, and is
            // limited to one per hitter every 0.6s.
            if (!report.victim.alive || !Kizuna.Check("Minato.Marked", report.victimBody)) return;

            var partners = Kizuna.Partners(owner, "MinatoBody");
            if (partners.Count == 0) return;
            if (lastGoldenBurst.TryGetValue(source, out float last) && Time.fixedTime - last < goldenBurstInterval) return;
            lastGoldenBurst[source] = Time.fixedTime;

            Kizuna.Thread(partners[0], owner);

            Vector3 point = report.victimBody.corePosition;
            var team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player;
            float blastDamage = body.damage * 4.5f * goldenBurstShare;
            bool crit = damage.crit;

            // Damage, team, crit and point are captured now; after 0.25s, GoldenBurst skips the
            // blast if the hitter no longer exists.
            Kizuna.Later(goldenBurstDelay, () => GoldenBurst(source, team, blastDamage, crit, point));
        }

        private static void GoldenBurst(GameObject attacker, TeamIndex team, float damage, bool crit, Vector3 point)
        {
            if (!attacker) return;

            // The blast has radius 6.05, no falloff and a force of 900.
            new BlastAttack
            {
                attacker = attacker,
                inflictor = attacker,
                teamIndex = team,
                //never hit the caster
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = point,
                radius = goldenBurstRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damage,
                baseForce = 900f,
                crit = crit,
                damageType = DamageTypeCombo.GenericSpecial,
                procCoefficient = 1
            }.Fire();

            var flash = Kizuna.Shared("Minato.Flash");
            if (flash) EffectManager.SpawnEffect(flash, new EffectData { origin = point, scale = goldenBurstRadius * 0.6f }, true);

            //the seal on the ground, and Naruto's sound with it
            var seal = Kizuna.Shared("Minato.Seal");
            // The seal is placed on the ground below the point and sized to the blast radius.
            if (seal) EffectManager.SpawnEffect(seal, new EffectData
            {
                origin = ShadowClones.OnGround(point, 2, 8),
                scale = goldenBurstRadius,
            }, true);
            if (ShippudenAssets.rasenganBlastSoundEvent) EffectManager.SimpleSoundEffect(
                ShippudenAssets.rasenganBlastSoundEvent.index, point, true);
            ShakeEmitter.CreateSimpleShakeEmitter(point, new Wave { amplitude = 2, frequency = 25, cycleOffset = 0 }, 0.3f, goldenBurstRadius * 3, true);
        }

        /// <summary>
        /// A living clone whose owner is partnered with the signal's source dashes a vanishing
        /// Rasengan at the nearest enemy within 25; with no enemy or no Body state machine, its
        /// master is killed instead.
        /// </summary>
        private static void OnMinatoAtClone(Kizuna.Signal signal)
        {
            var clone = signal.other;
            if (!clone || !ShadowClones.IsClone(clone) || !clone.healthComponent || !clone.healthComponent.alive) return;

            var owner = OwnerOf(clone);
            if (!Kizuna.ArePartners(owner, signal.source)) return;

            var team = clone.teamComponent ? clone.teamComponent.teamIndex : TeamIndex.Player;
            var target = ShadowClones.NearestEnemy(clone.corePosition, cloneRasenganReach, team);
            var machine = EntityStateMachine.FindByCustomName(clone.gameObject, "Body");
            if (target && machine)
            {
                machine.SetInterruptState(new CloneRasengan { target = target.corePosition, delay = 0.05f, vanishAfter = true },
                    InterruptPriority.PrioritySkill);
                Kizuna.Thread(signal.source, owner);
            }
            else if (clone.master) clone.master.TrueKill();
        }

        private static CharacterBody OwnerOf(CharacterBody clone)
        {
            // Follows clone to master to minion ownership to owner master; if any link is missing,
            // the result is null.
            var master = clone && clone.master && clone.master.minionOwnership ? clone.master.minionOwnership.ownerMaster : null;
            return master ? master.GetBody() : null;
        }

        private static void OnSasukeFinisher(Kizuna.Signal signal)
        {
            if (!signal.source) return;
            foreach (var naruto in Kizuna.Partners(signal.source, "QuaneniaNarutoShippudenBody"))
            {
                // Every Naruto partner orders a finisher around the Sasuke within 40.
                ShadowClones.OrderFinisherAround(naruto, signal.source.corePosition, counterRange);
                Kizuna.Thread(signal.source, naruto);
            }
        }

        private static void OnTakaPerfectDodge(Kizuna.Signal signal)
        {
            // Needs both the dodger and the dodged enemy, which is passed as the clones' target.
            if (!signal.source || !signal.other) return;
            foreach (var naruto in Kizuna.Partners(signal.source, "QuaneniaNarutoShippudenBody"))
            {
                ShadowClones.OrderRasenganAround(naruto, signal.source.corePosition, counterRange, signal.other);
                Kizuna.Thread(signal.source, naruto);
            }
        }

        /// <summary>
        /// When a clone dies on the server, a clone-gone signal is raised for its owner at the
        /// death position.
        /// </summary>
        private static void OnCharacterDeath(DamageReport report)
        {
            if (!NetworkServer.active || report == null || !report.victimBody) return;
            if (!ShadowClones.IsClone(report.victimBody)) return;

            var owner = OwnerOf(report.victimBody);
            if (owner) Kizuna.Raise("NarutoShippuden.CloneGone", owner,
                report.victimBody.corePosition);
        }

        private static void HealthComponent_TakeDamageProcess(On.RoR2.HealthComponent.orig_TakeDamageProcess orig, HealthComponent self, DamageInfo damageInfo)
        {
            // Only server-side, non-crit, non-DoT hits from an attacker object are checked.
            if (NetworkServer.active && self && self.body && damageInfo != null && !damageInfo.crit &&
                damageInfo.attacker && (damageInfo.damageType.damageType & DamageType.DoT) == 0)
            {
                var attacker = damageInfo.attacker.GetComponent<CharacterBody>();
                // A clone's hit on a Mangekyou-marked body becomes a crit while its owner has a
                // Mangekyou partner out; the original method always runs afterwards.
                if (ShadowClones.IsClone(attacker) && Kizuna.Check("SasukeMangekyou.Marked", self.body) &&
                    Kizuna.Partners(OwnerOf(attacker), "SasukeMangekyouBody").Count > 0)
                    damageInfo.crit = true;
            }

            orig(self, damageInfo);
        }

        /// <summary>
        /// True when any sage partner of the clone's owner is within 30 of the clone; false when
        /// there is no owner.
        /// </summary>
        public static bool FrogKumite(CharacterBody clone)
        {
            var owner = OwnerOf(clone);
            if (!owner) return false;

            foreach (var sage in Kizuna.Partners(owner, "NarutoSageBody"))
                if ((sage.corePosition - clone.corePosition).sqrMagnitude <= frogKumiteRange * frogKumiteRange) return true;
            return false;
        }

        public static void FrogRipple(CharacterBody clone)
        {
            var wave = Kizuna.Shared("NarutoSage.KumiteWave");
            // Server only, and only when the kumite wave is registered.
            if (!wave || !clone || !NetworkServer.active) return;

            // The wave spawns 2 units ahead of the clone's facing, using characterDirection when
            // present and the transform otherwise.
            var facing = clone.characterDirection ? clone.characterDirection.forward : clone.transform.forward;
            EffectManager.SpawnEffect(wave, new EffectData
            {
                origin = clone.corePosition + facing * 2,
                scale = 1.5f,
            }, true);
        }
    }
}
