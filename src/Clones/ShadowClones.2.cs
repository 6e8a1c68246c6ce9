/*
 * Summons and runs Naruto's shadow clones on the server. Init builds a clone body from Naruto's
 * prefab, registers a deployable slot capped at 4, and hooks stat recalculation, deaths, damage,
 * stage start and the fixed update. Summon copies the caster's filtered inventory and freezes 40%
 * of his max health and 35% of his damage in a CloneStatsSnapshot on the clone's master; the
 * RecalculateStats hook then writes those numbers over the body's computed stats. Damage events
 * add up a clone's direct blows in its CloneLearning, and the clone's death hands that total and
 * experience to the caster, while the caster's own hits turn his clones onto his target. A
 * quarter-second upkeep expires clones after 25 seconds and teleports stray ones, and the Order
 * methods interrupt clones into Rasengan or finisher states.
 */
using BepInEx.Configuration;
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Bonds;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Clones
{
    //Shadow Clones: copies of Naruto's body summoned through a deployable slot. Clones carry
    //Naruto's items and fixed shares of his health and damage. When a clone dies, its caster
    //gets experience and the chakra the clone learned from its strikes.
    public static class ShadowClones
    {
        /// <summary>
        /// Built by CreateCloneBody as a copy of Naruto's body prefab; the clone master is then
        /// built from it.
        /// </summary>
        public static GameObject cloneBodyPrefab;
        public static GameObject cloneMasterPrefab; //ShippudenAI.CreateCloneMaster
        /// <summary>
        /// Registered in Init with a fixed limit of 4, the same cap that HasRoom, MakeRoom and
        /// UpdateCount use.
        /// </summary>
        public static DeployableSlot cloneSlot;

        //a clone is told apart from Naruto and from any other minion by its body index
        static BodyIndex narutoBodyIndex = BodyIndex.None;
        static BodyIndex cloneBodyIndex = BodyIndex.None;
        /// <summary>
        /// Kept from Init because OnLoad has to find Naruto's body index by name once the catalog
        /// exists.
        /// </summary>
        static string narutoBodyName;

        //Naruto's items a clone isn't given: one-time or summoning items
        static readonly HashSet<ItemIndex> notCopied = new HashSet<ItemIndex>();

        /// <summary>
        /// Open-instance delegates to CharacterBody's stat setters, found by reflection; either one
        /// stays null if its setter isn't found, and then the RecalculateStats hook leaves that
        /// stat as computed.
        /// </summary>
        static Action<CharacterBody, float> setMaxHealth;
        static Action<CharacterBody, float> setDamage;

        /// <summary>
        /// OnFixedUpdate counts upkeepTimer down by the fixed step and runs the clone pass when it
        /// reaches zero, so the pass runs about once every 0.25 s.
        /// </summary>
        const float upkeepInterval = 0.25f;
        static float upkeepTimer;
        const float focusInterval = 0.3f;
        /// <summary>
        /// Keyed by the caster's master: the fixed time of his last Focus order, so his hits within
        /// 0.3 s of it give no new order; emptied at each stage start.
        /// </summary>
        static readonly Dictionary<CharacterMaster, float> lastFocus = new Dictionary<CharacterMaster, float>();
        /// <summary>
        /// Keyed by the caster's master: the fixed time before which TakeFinisherSlot refuses him.
        /// </summary>
        static readonly Dictionary<CharacterMaster, float> nextFinisherClone = new Dictionary<CharacterMaster, float>();

        /// <summary>
        /// The steps run in order: the clone body must exist before its master prefab is built from
        /// it and before OnLoad looks up its index.
        /// </summary>
        public static void Init(GameObject narutoBodyPrefab, SkillDef clonePrimary)
        {
            narutoBodyName = narutoBodyPrefab.name;
            CreateCloneBody(narutoBodyPrefab, clonePrimary);
            cloneMasterPrefab = ShippudenAI.CreateCloneMaster(cloneBodyPrefab, "NarutoShippudenCloneMaster");

            // The limit callback ignores both the master and the multiplier, so every caster gets
            // 4 places.
            cloneSlot = DeployableAPI.RegisterDeployableSlot((CharacterMaster master, int countMultiplier) => 4);
            setMaxHealth = StatSetter(nameof(CharacterBody.maxHealth));
            setDamage = StatSetter(nameof(CharacterBody.damage));

            // Registers the five hooks below plus a body-catalog lookup that runs once the game
            // has loaded.
            On.RoR2.CharacterBody.RecalculateStats += CharacterBody_RecalculateStats;
            GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            Stage.onServerStageBegin += OnServerStageBegin;
            RoR2Application.onFixedUpdate += OnFixedUpdate;
            RoR2Application.onLoad += OnLoad;
        }

        /// <summary>
        /// Runs when the game has loaded, once the body and item catalogs hold their indexes.
        /// </summary>
        static void OnLoad()
        {
            narutoBodyIndex = BodyCatalog.FindBodyIndex(narutoBodyName);
            cloneBodyIndex = BodyCatalog.FindBodyIndex(cloneBodyPrefab);

            //extra lives and summoning items a clone body shouldn't hold
            foreach (ItemDef item in new ItemDef[]
            {
                RoR2Content.Items.ExtraLife,
                DLC1Content.Items.ExtraLifeVoid,
                RoR2Content.Items.BeetleGland,
                RoR2Content.Items.RoboBallBuddy
            })
            {
                // An item def that is missing or has no index yet is left out of the set instead
                // of adding None.
                if (item && item.itemIndex != ItemIndex.None) notCopied.Add(item.itemIndex);
            }
        }

        /// <summary>
        /// Looks for the property with public and non-public binding and takes its setter even if
        /// non-public; a missing property or setter yields null through the null-conditional and
        /// logs an error. The delegate takes the body as its first argument.
        /// </summary>
        static Action<CharacterBody, float> StatSetter(string stat)
        {
            MethodInfo setter = typeof(CharacterBody).GetProperty(stat, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetSetMethod(true);
            if (setter == null)
            {
                Log.Error("could not find CharacterBody." + stat + "'s setter: the shadow clones will have their own");
                return null;
            }
            return (Action<CharacterBody, float>)Delegate.CreateDelegate(typeof(Action<CharacterBody, float>), setter);
        }

        static void CreateCloneBody(GameObject narutoBodyPrefab, SkillDef clonePrimary)
        {
            // The copy gets its own components and skills below, so Naruto's body prefab keeps its
            // loadout, except for the component also added to it further down.
            cloneBodyPrefab = PrefabAPI.InstantiateClone(narutoBodyPrefab, "NarutoShippudenCloneBody");
            cloneBodyPrefab.AddComponent<CloneTag>();
            cloneBodyPrefab.AddComponent<CloneActivity>();
            cloneBodyPrefab.AddComponent<CloneLearning>();

            cloneBodyPrefab.AddComponent<KinPassThrough>();
            // Naruto's own prefab is changed here too, so his body and his clones both carry this
            // component.
            narutoBodyPrefab.AddComponent<KinPassThrough>();

            //keeping only the primary skill
            Modules.Skills.ClearGenericSkills(cloneBodyPrefab);
            SkillLocator locator = cloneBodyPrefab.GetComponent<SkillLocator>();
            locator.passiveSkill.enabled = false;
            locator.secondary = null;
            locator.utility = null;
            locator.special = null;
            Modules.Skills.CreateGenericSkillWithSkillFamily(cloneBodyPrefab, SkillSlot.Primary);
            Modules.Skills.AddPrimarySkills(cloneBodyPrefab, clonePrimary);

            CharacterBody body = cloneBodyPrefab.GetComponent<CharacterBody>();
            body.baseNameToken = "QUANENIA_NARUTOSHIPPUDEN_CLONE_NAME";
            body.subtitleNameToken = "QUANENIA_NARUTOSHIPPUDEN_SUBTITLE";

            // A clone spawns in CloneAppear, falls back to the generic main state, and dies into
            // CloneVanish instead of Naruto's death state.
            EntityStateMachine state = EntityStateMachine.FindByCustomName(cloneBodyPrefab, "Body");
            state.initialStateType = new SerializableEntityStateType(typeof(CloneAppear));
            state.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            cloneBodyPrefab.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(CloneVanish));

            Modules.Content.AddCharacterBodyPrefab(cloneBodyPrefab);
        }

        /// <summary>
        /// Also false for a null body, and for any body while the indexes are still None.
        /// </summary>
        public static bool IsNaruto(CharacterBody body)
        {
            return body && body.bodyIndex != BodyIndex.None && body.bodyIndex == narutoBodyIndex;
        }

        public static bool IsClone(CharacterBody body)
        {
            return body && body.bodyIndex != BodyIndex.None && body.bodyIndex == cloneBodyIndex;
        }

        //a caster's live clones, i.e. those whose master he owns
        public static List<CharacterBody> CloneBodiesOf(CharacterBody owner)
        {
            List<CharacterBody> clones = new List<CharacterBody>();
            CharacterMaster master = owner ? owner.master : null;
            if (!master) return clones;

            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!IsClone(body)) continue;
                if (!body.healthComponent || !body.healthComponent.alive) continue;
                CharacterMaster cloneMaster = body.master;
                if (!cloneMaster || !cloneMaster.minionOwnership) continue;
                if (cloneMaster.minionOwnership.ownerMaster != master) continue;
                clones.Add(body);
            }
            return clones;
        }

        /// <summary>
        /// Clone masters are told apart by their CloneStatsSnapshot rather than by body index, so
        /// the list also holds masters whose body is dead or gone; MakeRoom filters those out,
        /// while Focus and DismissClones act on all of them.
        /// </summary>
        static List<CharacterMaster> CloneMastersOf(CharacterMaster owner)
        {
            List<CharacterMaster> masters = new List<CharacterMaster>();
            foreach (CharacterMaster master in CharacterMaster.readOnlyInstancesList)
            {
                if (!master) continue;
                if (!master.GetComponent<CloneStatsSnapshot>()) continue; //only clones, not any minion
                if (!master.minionOwnership) continue;
                if (master.minionOwnership.ownerMaster != owner) continue;
                masters.Add(master);
            }
            return masters;
        }

        //one finisher per caster every 8 seconds
        public static bool TakeFinisherSlot(CharacterBody owner)
        {
            if (!owner || !owner.master) return false;

            float now = Time.fixedTime;
            if (nextFinisherClone.TryGetValue(owner.master, out float next) && now < next) return false;

            nextFinisherClone[owner.master] = now + 8f;
            return true;
        }

        //room left in the caster's deployable slot
        public static bool HasRoom(CharacterBody owner)
        {
            return owner && owner.master && owner.master.GetDeployableCount(cloneSlot) < 4;
        }

        /// <summary>
        /// Server only; returns the new clone's body, or null if the summon fails or the caster has
        /// no master. Health and damage are taken from the caster now and stay fixed: a caster with
        /// 500 max health and 40 damage gives a clone 200 health and 14 damage.
        /// </summary>
        public static CharacterBody Summon(CharacterBody owner, Vector3 position, Quaternion rotation, bool puff = true)
        {
            if (!NetworkServer.active || !owner || !owner.master || !cloneMasterPrefab) return null;

            CharacterMaster caster = owner.master;
            float health = owner.maxHealth * 0.4f;
            float damage = owner.damage * 0.35f;

            //the Kizuna cloak: worn by the clone once it's out
            CharacterBody cloak = NarutoKizuna.CloakGiver(owner, position);
            if (cloak)
            {
                NarutoKizuna.Cloaked(ref health, ref damage);
            }

            // Starts at 1 for the first clone and keeps increasing across all casters; MakeRoom
            // sorts by it to remove the oldest clones first.
            int order = ++summoned;
            MasterSummon summon = new MasterSummon();
            summon.masterPrefab = cloneMasterPrefab;
            summon.position = position;
            summon.rotation = rotation;
            summon.summonerBodyObject = owner.gameObject;
            summon.ignoreTeamMemberLimit = true; //clones are Naruto's own flesh: they don't take the ally cap
            summon.inventoryToCopy = owner.inventory;
            // Items go through Copied, which adds the extra-life and summoning exclusions to the
            // default filter.
            summon.inventoryItemCopyFilter = Copied;
            // Runs on the master before it spawns, so the snapshot is already in place when the
            // clone body's stats are first computed.
            summon.preSpawnSetupCallback = (master) =>
            {
                CloneStatsSnapshot snapshot = master.gameObject.AddComponent<CloneStatsSnapshot>();
                snapshot.maxHealth = health;
                snapshot.damage = damage;
                snapshot.order = order;
                snapshot.born = Time.fixedTime;
            };

            CharacterMaster clone = summon.Perform();
            if (!clone) return null;

            // Undeploying the clone kills its master, and the deployable puts the clone in the
            // caster's slot, which is what HasRoom and UpdateCount count.
            Deployable deployable = clone.gameObject.AddComponent<Deployable>();
            deployable.onUndeploy = new UnityEngine.Events.UnityEvent();
            deployable.onUndeploy.AddListener(clone.TrueKill);
            caster.AddDeployable(deployable, cloneSlot);

            CharacterBody cloneBody = clone.GetBody();
            // The cloak is put on only after the clone's body exists.
            if (cloak)
            {
                NarutoKizuna.WearCloak(cloneBody, cloak);
            }

            if (puff) Puff(position + Vector3.up, 1.2f);
            UpdateCount(owner);
            return cloneBody;
        }

        /// <summary>
        /// Kills the oldest live clones until the live ones plus count fit within 4. With 4 live
        /// and count 2, remove is 2 and the two lowest orders die; with 1 live and count 2, remove
        /// is -1 and nothing happens. Each one is taken out of the slot first, so UpdateCount at
        /// the end sees the new count.
        /// </summary>
        public static void MakeRoom(CharacterBody owner, int count)
        {
            if (!NetworkServer.active || !owner || !owner.master) return;

            List<CharacterMaster> clones = CloneMastersOf(owner.master);
            clones.RemoveAll(master => !master.GetBody() || !master.GetBody().healthComponent || !master.GetBody().healthComponent.alive);
            // Every master here has a snapshot, since CloneMastersOf keeps only those.
            clones.Sort((a, b) => a.GetComponent<CloneStatsSnapshot>().order.CompareTo(b.GetComponent<CloneStatsSnapshot>().order));
            int remove = clones.Count + count - 4;
            for (int i = 0; i < remove && i < clones.Count; i++)
            {
                Deployable deployable = clones[i].GetComponent<Deployable>();
                if (deployable) owner.master.RemoveDeployable(deployable);
                clones[i].TrueKill();
            }
            UpdateCount(owner);
        }

        static bool Copied(ItemIndex item)
        {
            return Inventory.defaultItemCopyFilterDelegate(item) && !notCopied.Contains(item);
        }

        /// <summary>
        /// Does nothing when the effect asset isn't loaded; the last argument sends the effect to
        /// clients.
        /// </summary>
        public static void Puff(Vector3 position, float scale)
        {
            if (ShippudenAssets.clonePuffEffect)
            {
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData { origin = position, scale = scale, genericBool = true }, true);
            }
        }

        /// <summary>
        /// Casts down from above over a length of above + below against world geometry, ignoring
        /// triggers. With the defaults the ray starts 2 above the point and reaches 8 below it; on
        /// a miss the point comes back unchanged.
        /// </summary>
        public static Vector3 OnGround(Vector3 position, float above = 2f, float below = 8f)
        {
            if (Physics.Raycast(position + Vector3.up * above, Vector3.down, out RaycastHit hit, above + below, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                return hit.point;
            }
            return position;
        }

        /// <summary>
        /// Kills every clone master the owner has, including those whose body is already gone.
        /// </summary>
        public static void DismissClones(CharacterMaster owner)
        {
            foreach (CharacterMaster master in CloneMastersOf(owner))
            {
                master.TrueKill();
            }
        }

        //the caster's clone count, shown as a buff stack
        static void UpdateCount(CharacterBody owner)
        {
            // The buff is only written when its stack differs from the count, which is capped at
            // 4.
            if (!owner || !owner.master) return;

            int count = Mathf.Min(owner.master.GetDeployableCount(cloneSlot), 4);
            if (owner.GetBuffCount(ShippudenBuffs.cloneCountBuff) != count)
            {
                owner.SetBuffCount(ShippudenBuffs.cloneCountBuff.buffIndex, count);
            }
        }

        //turns all of a caster's clones onto the enemy he hits
        public static void Focus(CharacterMaster owner, CharacterBody enemy)
        {
            if (!owner || !enemy || !enemy.healthComponent || !enemy.healthComponent.alive) return;

            foreach (CharacterMaster master in CloneMastersOf(owner))
            {
                foreach (BaseAI ai in master.GetComponents<BaseAI>())
                {
                    Target(ai, enemy);
                }
            }
        }

        public static void Target(BaseAI ai, CharacterBody target)
        {
            if (!ai || !target) return;

            // The hurt box is only replaced when the target changes, while attention is refilled
            // to its full duration every time, so repeated orders keep the clone locked on.
            if (ai.currentEnemy.gameObject != target.gameObject)
            {
                ai.currentEnemy.gameObject = target.gameObject;
                ai.currentEnemy.bestHurtBox = target.mainHurtBox;
            }
            ai.enemyAttention = ai.enemyAttentionDuration;
        }

        //every enemy in reach turns to the decoy; with onlyAfter given, only those that were after it
        public static void Taunt(Vector3 center, float radius, CharacterBody decoy, TeamIndex team, CharacterBody onlyAfter = null)
        {
            if (!NetworkServer.active || !decoy) return;

            float sqr = radius * radius;
            foreach (CharacterMaster master in CharacterMaster.readOnlyInstancesList)
            {
                if (!master || master.teamIndex == team || master.teamIndex == TeamIndex.None) continue;

                CharacterBody body = master.GetBody();
                if (!body) continue;
                if ((body.corePosition - center).sqrMagnitude > sqr) continue;

                foreach (BaseAI ai in master.GetComponents<BaseAI>())
                {
                    // With onlyAfter given, an AI that is after anyone else keeps its enemy.
                    if (onlyAfter && ai.currentEnemy.gameObject != onlyAfter.gameObject) continue;
                    Target(ai, decoy);
                }
            }
        }

        //the live enemy closest to a point, within a radius
        public static CharacterBody NearestEnemy(Vector3 point, float radius, TeamIndex team)
        {
            CharacterBody nearest = null;
            float range = radius * radius;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!body || (body.teamComponent && body.teamComponent.teamIndex == team)) continue;
                if (!body.healthComponent || !body.healthComponent.alive) continue;
                if (body.teamComponent && body.teamComponent.teamIndex == TeamIndex.None) continue;

                float sqr = (body.corePosition - point).sqrMagnitude;
                if (sqr >= range) continue;
                range = sqr;
                nearest = body;
            }
            return nearest;
        }

        /// <summary>
        /// Aims at the enemy nearest the aim point within 15, otherwise at the point itself. Every
        /// clone within 40 of the caster is interrupted whatever it is doing; the pre-increment
        /// staggers the empowered casts at 0.15, 0.30, 0.45 s.
        /// </summary>
        public static void OrderRasengan(CharacterBody owner, Vector3 aimPoint)
        {
            if (!NetworkServer.active || !owner) return;

            TeamIndex team = owner.teamComponent ? owner.teamComponent.teamIndex : TeamIndex.None;
            CharacterBody enemy = NearestEnemy(aimPoint, 15f, team);
            Vector3 aim = enemy ? enemy.corePosition : aimPoint;

            float sqr = 40f * 40f;
            int order = 0;
            foreach (CharacterBody body in CloneBodiesOf(owner))
            {
                if ((body.corePosition - owner.corePosition).sqrMagnitude > sqr) continue;

                EntityStateMachine state = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
                if (!state) continue;

                state.SetInterruptState(new CloneRasengan { target = aim, delay = 0.15f * ++order, empowered = true }, InterruptPriority.PrioritySkill);
            }
        }

        /// <summary>
        /// Does nothing if the enemy is missing or dead; otherwise the clones aim at where the
        /// enemy's core is now.
        /// </summary>
        public static void OrderRasenganAround(CharacterBody owner, Vector3 center, float range, CharacterBody enemy)
        {
            if (!NetworkServer.active || !owner || !enemy || !enemy.healthComponent || !enemy.healthComponent.alive) return;
            OrderRasenganAt(owner, center, range, enemy.corePosition);
        }


        /// <summary>
        /// Only clones within range of the center and in their main state take the order. The
        /// post-increment makes the first delay 0, then 0.15, 0.30, and a skipped clone doesn't
        /// move the count.
        /// </summary>
        public static void OrderRasenganAt(CharacterBody owner, Vector3 center, float range, Vector3 target)
        {
            if (!NetworkServer.active || !owner) return;

            float sqr = range * range;
            int order = 0;
            foreach (CharacterBody body in CloneBodiesOf(owner))
            {
                if ((body.corePosition - center).sqrMagnitude > sqr) continue;

                EntityStateMachine state = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
                if (!state) continue;
                if (!state.IsInMainState()) continue; //a bunshin already in a finisher or Rasengan keeps its order

                state.SetInterruptState(new CloneRasengan { target = target, delay = 0.15f * order++ }, InterruptPriority.PrioritySkill);
            }
        }

        /// <summary>
        /// Uses a 40 radius around the caster himself.
        /// </summary>
        public static void OrderFinisher(CharacterBody owner)
        {
            if (!owner) return;
            OrderFinisherAround(owner, owner.corePosition, 40f);
        }

        /// <summary>
        /// Each clone gets its own target, fixed at the moment of the order. The interrupt priority
        /// is Skill here and PrioritySkill for the Rasengan orders.
        /// </summary>
        public static void OrderFinisherAround(CharacterBody owner, Vector3 center, float range)
        {
            if (!NetworkServer.active || !owner) return;

            TeamIndex team = owner.teamComponent ? owner.teamComponent.teamIndex : TeamIndex.None;
            float sqr = range * range;
            foreach (CharacterBody body in CloneBodiesOf(owner))
            {
                if ((body.corePosition - center).sqrMagnitude > sqr) continue;

                EntityStateMachine state = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
                if (!state) continue;
                if (!state.IsInMainState()) continue;

                //a bunshin strikes the enemy its mind is on if it has one in reach, otherwise whatever is nearest to it
                CharacterBody enemy = EnemyOf(body);
                // 8 * 8 = 64: the clone's own enemy only counts if it is within 8 of it.
                if (!enemy || (enemy.corePosition - body.corePosition).sqrMagnitude > 8f * 8f)
                {
                    enemy = NearestEnemy(body.corePosition, 8f, team);
                }

                if (!enemy) continue;
                state.SetInterruptState(new CloneFinisher { target = enemy.corePosition }, InterruptPriority.Skill);
            }
        }

        /// <summary>
        /// Returns the first live enemy found among the clone's BaseAI components, or null.
        /// </summary>
        static CharacterBody EnemyOf(CharacterBody clone)
        {
            if (!clone || !clone.master) return null;

            foreach (BaseAI ai in clone.master.GetComponents<BaseAI>())
            {
                GameObject enemy = ai.currentEnemy != null ? ai.currentEnemy.gameObject : null;
                CharacterBody body = enemy ? enemy.GetComponent<CharacterBody>() : null;
                if (body && body.healthComponent && body.healthComponent.alive) return body;
            }
            return null;
        }

        /// <summary>
        /// Read and incremented by Summon to number each clone.
        /// </summary>
        static int summoned;

        //the numbers a clone was given when summoned; falls back to the same ratios of its summoner's health & damage
        static bool CloneStats(CharacterBody body, out float maxHealth, out float damage)
        {
            maxHealth = damage = 0f;
            CharacterMaster master = body.master;
            if (!master) return false;

            CloneStatsSnapshot snapshot = master.GetComponent<CloneStatsSnapshot>();
            if (snapshot && snapshot.maxHealth > 0f)
            {
                maxHealth = snapshot.maxHealth;
                damage = snapshot.damage;
                return true;
            }

            CharacterMaster owner = master.minionOwnership ? master.minionOwnership.ownerMaster : null;
            CharacterBody ownerBody = owner ? owner.GetBody() : null;
            if (!ownerBody) return false;

            maxHealth = ownerBody.maxHealth * 0.4f;
            damage = ownerBody.damage * 0.35f;
            return true;
        }

        /// <summary>
        /// orig runs first and the clone's numbers are written over the result, so items and buffs
        /// on the clone don't change its max health or damage. Clones are found here by CloneTag,
        /// which works even before OnLoad.
        /// </summary>
        static void CharacterBody_RecalculateStats(On.RoR2.CharacterBody.orig_RecalculateStats orig, CharacterBody self)
        {
            orig(self);
            if (!self || !self.GetComponent<CloneTag>()) return;
            if (!CloneStats(self, out float maxHealth, out float damage)) return;

            if (setMaxHealth != null && maxHealth > 0f)
            {
                setMaxHealth(self, maxHealth);

                //health does not shrink to fit a lower maximum on its own
                if (NetworkServer.active && self.healthComponent && self.healthComponent.health > maxHealth)
                {
                    // On the server only; the networked health syncs the cut. For example, 300
                    // health with a new maximum of 200 becomes 200.
                    self.healthComponent.Networkhealth = maxHealth;
                }
            }
            if (setDamage != null && damage > 0f) setDamage(self, damage);
        }

        //a clone's death gives its caster experience and what it learned; Naruto's death dismisses his clones
        static void OnCharacterDeath(DamageReport report)
        {
            if (!NetworkServer.active || report == null || !report.victimBody) return;

            CharacterBody victim = report.victimBody;
            if (victim.GetComponent<CloneTag>())
            {
                CharacterMaster caster = report.victimMaster && report.victimMaster.minionOwnership ? report.victimMaster.minionOwnership.ownerMaster : null;
                CharacterBody casterBody = caster ? caster.GetBody() : null;
                if (casterBody && casterBody.healthComponent && casterBody.healthComponent.alive)
                {
                    CloneExperience.Grant(casterBody, 1);

                    //the chakra the bunshin learned goes to Naruto
                    CloneLearning learning = victim.GetComponent<CloneLearning>();
                    if (learning && learning.learned > 0f)
                    {
                        Learned.Add(casterBody, learning.learned);
                        LearnedStats.Handed(learning.learned);
                        // Zeroed after handing over, so the same chakra isn't given twice.
                        learning.learned = 0f;
                    }

                    // Raised only when another body on another team made the kill; a death with no
                    // attacker body raises nothing.
                    if (report.attackerBody && report.attackerBody != victim && report.attackerTeamIndex != report.victimTeamIndex)
                    {
                        onCloneBeaten?.Invoke(casterBody);
                    }
                }
                return;
            }

            // A clone's death returned above, so this part only sees Naruto's.
            if (report.victimMaster && IsNaruto(victim))
            {
                DismissClones(report.victimMaster);
            }
        }

        //raised with the caster when one of his clones is beaten by an enemy
        public static event Action<CharacterBody> onCloneBeaten;

        //a clone's blows teach it chakra; Naruto's own blows turn his clones onto the enemy he hits
        static void OnServerDamageDealt(DamageReport report)
        {
            if (!NetworkServer.active || report == null) return;
            if (!report.attackerBody || !report.victimBody || !report.attackerMaster) return;

            if (IsClone(report.attackerBody))
            {
                if (report.attackerBody != report.victimBody)
                {
                    CloneActivity strike = report.attackerBody.GetComponent<CloneActivity>();
                    // Records the clone's last strike, which the upkeep pass uses to tell if it
                    // has gone idle.
                    if (strike) strike.lastStrike = Time.fixedTime;
                    Learn(report);
                }
                return;
            }

            if (!IsNaruto(report.attackerBody) || report.attackerBody == report.victimBody) return;
            if (!report.victim) return;
            if (report.victimTeamIndex == report.attackerTeamIndex) return;

            //enemies hit with the cut damage type
            if (report.damageInfo != null && DamageAPI.HasModdedDamageType(report.damageInfo, Learned.cut))
            {
                Learned.Cut(report.attackerBody);
            }

            if (!report.victim.alive) return;

            float now = Time.fixedTime;
            // Throttled per caster: hits at 1.00, 1.10 and 1.35 s give orders at 1.00 and 1.35
            // only.
            if (lastFocus.TryGetValue(report.attackerMaster, out float last) && now - last < focusInterval) return;
            lastFocus[report.attackerMaster] = now;

            Focus(report.attackerMaster, report.victimBody);
        }

        //what a blow taught a bunshin: its proc coefficient, counted once per tick
        static void Learn(DamageReport report)
        {
            DamageInfo info = report.damageInfo;
            if (info == null || info.procCoefficient <= 0f) return;
            if (report.victimTeamIndex == report.attackerTeamIndex) return;

            //only direct strikes, not item procs
            if (!info.procChainMask.Equals(default(ProcChainMask))) return;

            //damage over time teaches nothing
            if (report.dotType != DotController.DotIndex.None || (info.damageType.damageType & DamageType.DoT) != 0) return;

            CloneLearning learning = report.attackerBody.GetComponent<CloneLearning>();
            if (!learning) return;

            float time = Time.fixedTime;
            // Several hits in the same fixed tick add one coefficient: a blast hitting six enemies
            // with 0.5 each adds 0.5, not 3.0.
            if (learning.lastBlow == time) return; //a shotgun blast or a blast hitting several at once is one blow
            learning.lastBlow = time;
            learning.learned += info.procCoefficient;
        }

        /// <summary>
        /// Destroys every clone master still around at a stage start; the list is copied first so
        /// destroying doesn't touch the list being read.
        /// </summary>
        static void OnServerStageBegin(Stage stage)
        {
            foreach (CharacterMaster master in CharacterMaster.readOnlyInstancesList.ToArray())
            {
                if (master && master.GetComponent<CloneStatsSnapshot>())
                {
                    UnityEngine.Object.Destroy(master.gameObject);
                }
            }
            lastFocus.Clear();
        }

        /// <summary>
        /// Server only. Naruto bodies get their count buff refreshed; each live clone with a caster
        /// is expired, left alone or moved.
        /// </summary>
        static void OnFixedUpdate()
        {
            if (!NetworkServer.active) return;

            upkeepTimer -= Time.fixedDeltaTime;
            if (upkeepTimer > 0f) return;
            upkeepTimer = upkeepInterval;

            float now = Time.fixedTime;
            float popSqr = 25f * 25f;
            float followSqr = 40f * 40f;

            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList.ToArray())
            {
                if (IsNaruto(body))
                {
                    UpdateCount(body);
                    continue;
                }

                if (!IsClone(body)) continue;
                if (!body.master || !body.master.minionOwnership) continue;
                if (!body.healthComponent || !body.healthComponent.alive) continue;

                CloneStatsSnapshot snapshot = body.master.GetComponent<CloneStatsSnapshot>();
                // After 25 s the clone leaves its caster's slot and is then killed.
                if (snapshot && now - snapshot.born > 25f)
                {
                    Deployable deployable = body.master.GetComponent<Deployable>();
                    CharacterMaster summoner = body.master.minionOwnership.ownerMaster;
                    if (deployable && summoner) summoner.RemoveDeployable(deployable);
                    body.master.TrueKill();
                    continue;
                }

                EntityStateMachine state = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
                // A clone out of its main state is skipped, so the moves below don't cut through
                // an attack.
                if (state && !state.IsInMainState()) continue; //midway through an attack: let it finish

                CharacterMaster owner = body.master.minionOwnership.ownerMaster;
                CharacterBody caster = owner ? owner.GetBody() : null;

                CharacterBody enemy = EnemyOf(body);
                CloneActivity activity = body.GetComponent<CloneActivity>();
                if (enemy)
                {
                    // A new enemy restarts the idle clock, so a clone isn't moved just because its
                    // last strike was on something else.
                    if (activity && activity.lastEnemy != enemy.gameObject)
                    {
                        activity.lastEnemy = enemy.gameObject;
                        activity.lastStrike = now;
                    }

                    float toEnemy = (enemy.corePosition - body.corePosition).sqrMagnitude;
                    // Idle means no strike for over 4 s while more than 4 away (16 squared); a
                    // clone more than 25 away (625) is moved whatever its activity.
                    bool idle = activity && now - activity.lastStrike > 4f && toEnemy > 16f;
                    if (toEnemy > popSqr || idle)
                    {
                        PopUpBy(body, enemy.footPosition, 2.5f);
                        if (activity) activity.lastStrike = now; //and its idle time starts over where it surfaces
                    }
                }
                else if (caster)
                {
                    // Without an enemy, a clone more than 40 from its caster (1600 squared) is
                    // brought to within 2 of him.
                    if ((body.corePosition - caster.corePosition).sqrMagnitude > followSqr)
                    {
                        PopUpBy(body, caster.footPosition, 2f);
                    }
                }
            }
        }

        //surfaces a clone on the ground at a random spot around a point
        static void PopUpBy(CharacterBody clone, Vector3 point, float distance)
        {
            Vector2 offset = UnityEngine.Random.insideUnitCircle.normalized * distance;
            Vector3 spot = OnGround(point + new Vector3(offset.x, 0f, offset.y), 2f, 4f) + Vector3.up * 0.5f;

            Puff(clone.corePosition, 1f);
            TeleportHelper.TeleportBody(clone, spot);
            Puff(spot + Vector3.up, 1f);
        }
    }
}
