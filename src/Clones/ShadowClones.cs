/*
 * Builds a clone body from the player's body prefab, spawns clones through MasterSummon and keeps
 * them under a cap of four deployables per owner. Each summon attaches a CloneStatsSnapshot to the
 * clone master, and the other code uses it to find clones, order them by age, fix their stats and
 * time their expiry. Server-side hooks on death, damage, stage start and fixed update handle
 * dismissal, learning hand-off, focus fire and upkeep. The owner's skills drive the clones through
 * the Order and Focus methods, which push AI targets or interrupt states onto each clone's "Body"
 * state machine. Init must run first; it registers the hooks, and OnLoad resolves the body
 * indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EntityStates;
using NarutoShippudenMod.Modules;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Clones
{
    /// <summary>
    /// Shadow clones: the clone body and master, summoning, the deployable limit,
    /// clone stats, dismissal, upkeep and the orders the owner gives its clones.
    /// </summary>
    public static class ShadowClones
    {
        /// <summary>
        /// Copy of the player body prefab with a single primary skill. Built once in
        /// CreateCloneBody.
        /// </summary>
        public static GameObject cloneBodyPrefab;
        /// <summary>
        /// AI master spawned by Summon; made by ShippudenAI around the clone body.
        /// </summary>
        public static GameObject cloneMasterPrefab;

        /// <summary>
        /// Deployable slot registered in Init. Its limit of four matches the literal 4 used by
        /// HasRoom, MakeRoom and UpdateCount.
        /// </summary>
        public static DeployableSlot cloneSlot;

        /// <summary>
        /// Both indices stay None until OnLoad runs, and IsNaruto and IsClone return false while
        /// they are None.
        /// </summary>
        private static BodyIndex narutoBodyIndex = BodyIndex.None;
        private static BodyIndex cloneBodyIndex = BodyIndex.None;

        /// <summary>
        /// Saved in Init because the body catalog can only resolve the name later, in OnLoad.
        /// </summary>
        private static string narutoBodyName;

        /// <summary>
        /// Items that the Copied filter keeps out of a clone's copied inventory. Filled in OnLoad
        /// once item indices exist.
        /// </summary>
        private static readonly HashSet<ItemIndex> notCopied = new HashSet<ItemIndex>();

        /// <summary>
        /// Null when reflection finds no setter. The stats hook then leaves these stats as the game
        /// computed them.
        /// </summary>
        private static Action<CharacterBody, float> setMaxHealth;
        private static Action<CharacterBody, float> setDamage;

        /// <summary>
        /// Order matters: the clone body has to exist before its master is made, and the setters
        /// have to exist before the stats hook first fires.
        /// </summary>
        public static void Init(GameObject narutoBodyPrefab, RoR2.Skills.SkillDef clonePrimary)
        {
            narutoBodyName = narutoBodyPrefab.name;
            CreateCloneBody(narutoBodyPrefab, clonePrimary);
            cloneMasterPrefab = ShippudenAI.CreateCloneMaster(cloneBodyPrefab, "QuaneniaNarutoShippudenCloneMaster");

            // The limit callback returns 4 whatever count multiplier it is given.
            cloneSlot = DeployableAPI.RegisterDeployableSlot((master, countMultiplier) => 4);

            setMaxHealth = StatSetter("maxHealth");
            setDamage = StatSetter("damage");

            // Every body's stat pass goes through this hook. Only bodies carrying CloneTag get
            // their values replaced.
            On.RoR2.CharacterBody.RecalculateStats += CharacterBody_RecalculateStats;

            GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
            Stage.onServerStageBegin += OnServerStageBegin;

            // OnLoad runs once the catalogs are ready, so the indices and item entries it looks up
            // are valid by then.
            RoR2Application.onFixedUpdate += OnFixedUpdate;
            RoR2Application.onLoad += OnLoad;
        }

        private static void OnLoad()
        {
            narutoBodyIndex = BodyCatalog.FindBodyIndex(narutoBodyName);
            cloneBodyIndex = BodyCatalog.FindBodyIndex(cloneBodyPrefab);

            // An entry is skipped when the item is missing or has no index, for instance when its
            // content is not loaded.
            foreach (var item in new[] { RoR2Content.Items.ExtraLife, DLC1Content.Items.ExtraLifeVoid, RoR2Content.Items.BeetleGland, RoR2Content.Items.RoboBallBuddy })
            {
                if (item && item.itemIndex != ItemIndex.None)
                    notCopied.Add(item.itemIndex);
            }
        }

        /// <summary>
        /// Looks up the property's setter, public or not, and binds it as an open delegate that
        /// takes the body as its first argument.
        /// </summary>
        private static Action<CharacterBody, float> StatSetter(string stat)
        {
            MethodInfo method = typeof(CharacterBody).GetProperty(stat, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic)?.GetSetMethod(true);
            if (method == null)
            {
                Log.Error("could not find CharacterBody." + stat + "'s setter: the shadow clones will have their own");
                return null;
            }

            return (Action<CharacterBody, float>)Delegate.CreateDelegate(typeof(Action<CharacterBody, float>), method);
        }

        private static void CreateCloneBody(GameObject narutoBodyPrefab, RoR2.Skills.SkillDef clonePrimary)
        {
            // The last argument registers the copy for networking, which lets clones spawn on
            // clients.
            cloneBodyPrefab = PrefabAPI.InstantiateClone(narutoBodyPrefab, "QuaneniaNarutoShippudenCloneBody", true);
            cloneBodyPrefab.AddComponent<CloneTag>();
            cloneBodyPrefab.AddComponent<CloneActivity>();
            cloneBodyPrefab.AddComponent<CloneLearning>();

            // The player prefab gets the same component, so both the player's body and its clones
            // carry it.
            cloneBodyPrefab.AddComponent<KinPassThrough>();
            narutoBodyPrefab.AddComponent<KinPassThrough>();

            // The clone keeps only a primary slot, filled with the clonePrimary passed to Init.
            // The other three locator slots are emptied and its passive is disabled.
            Skills.ClearGenericSkills(cloneBodyPrefab);

            var skillLocator = cloneBodyPrefab.GetComponent<SkillLocator>();
            skillLocator.passiveSkill.enabled = false;
            skillLocator.secondary = null;
            skillLocator.utility = null;
            skillLocator.special = null;
            Skills.CreateGenericSkillWithSkillFamily(cloneBodyPrefab, SkillSlot.Primary, false);
            Skills.AddPrimarySkills(cloneBodyPrefab, clonePrimary);

            var characterBody = cloneBodyPrefab.GetComponent<CharacterBody>();
            characterBody.baseNameToken = "QUANENIA_NARUTOSHIPPUDEN_CLONE_NAME";
            characterBody.subtitleNameToken = "QUANENIA_NARUTOSHIPPUDEN_SUBTITLE";

            // A clone starts in CloneAppear, falls back to GenericCharacterMain, and plays
            // CloneVanish on death instead of the player's death state.
            var stateMachine = EntityStateMachine.FindByCustomName(cloneBodyPrefab, "Body");
            stateMachine.initialStateType = new SerializableEntityStateType(typeof(CloneAppear));
            stateMachine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));

            cloneBodyPrefab.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(CloneVanish));

            // The copy is registered as a body prefab. Without that it would not get the body
            // index OnLoad looks up.
            Content.AddCharacterBodyPrefab(cloneBodyPrefab);
        }

        public static bool IsNaruto(CharacterBody body)
        {
            // The None check matters before OnLoad: a body with no index would otherwise equal the
            // unresolved narutoBodyIndex.
            return body && body.bodyIndex != BodyIndex.None && body.bodyIndex == narutoBodyIndex;
        }

        public static bool IsClone(CharacterBody body)
        {
            return body && body.bodyIndex != BodyIndex.None && body.bodyIndex == cloneBodyIndex;
        }

        /// <summary>
        /// Finds clones by body index and keeps only those that are alive and whose master's owner
        /// is this body's master. A missing owner or master gives an empty list.
        /// </summary>
        public static List<CharacterBody> CloneBodiesOf(CharacterBody owner)
        {
            var clones = new List<CharacterBody>();
            CharacterMaster master = owner ? owner.master : null;
            if (!master) return clones;
            foreach (var body in CharacterBody.readOnlyInstancesList)
            {
                if (IsClone(body) && body.healthComponent && body.healthComponent.alive)
                {
                    CharacterMaster cloneMaster = body.master;
                    if (cloneMaster && cloneMaster.minionOwnership && cloneMaster.minionOwnership.ownerMaster == master)
                        clones.Add(body);
                }
            }
            return clones;
        }

        /// <summary>
        /// Finds clones by the CloneStatsSnapshot that Summon adds, so it also returns masters
        /// whose body is dead or gone. Callers filter those out where it matters.
        /// </summary>
        private static List<CharacterMaster> CloneMastersOf(CharacterMaster owner)
        {
            var masters = new List<CharacterMaster>();
            foreach (var master in CharacterMaster.readOnlyInstancesList)
            {
                if (master && master.GetComponent<CloneStatsSnapshot>() && master.minionOwnership && master.minionOwnership.ownerMaster == owner)
                    masters.Add(master);
            }
            return masters;
        }

        /// <summary>
        /// The earliest fixedTime at which each owner's master may be granted another finisher
        /// slot.
        /// </summary>
        private static readonly Dictionary<CharacterMaster, float> nextFinisherClone = new Dictionary<CharacterMaster, float>();

        /// <summary>
        /// Once per master per window, so repeated kills do not chain it.
        /// </summary>
        public static bool TakeFinisherSlot(CharacterBody owner)
        {
            // Fails for a missing owner or master, or when KuramaContent.Withdrawn is true for the
            // owner.
            if (!owner || !owner.master || Survivors.NarutoShippuden.KuramaMode.KuramaContent.Withdrawn(owner)) return false;

            float now = Time.fixedTime;
            // Example: a slot granted at 10 s sets the next time to 18 s, so calls at 12 s fail
            // and the first call at 18 s or later succeeds.
            if (nextFinisherClone.TryGetValue(owner.master, out float at) && now < at) return false;

            nextFinisherClone[owner.master] = now + 8f;
            return true;
        }

        /// <summary>
        /// Counts only deployables in the clone slot, so escorts, which are never added as
        /// deployables, leave room free.
        /// </summary>
        public static bool HasRoom(CharacterBody owner)
        {
            return owner && owner.master && owner.master.GetDeployableCount(cloneSlot) < 4;
        }

        public static CharacterBody Summon(CharacterBody owner, Vector3 position, Quaternion rotation, bool puff = true)
        {
            return Summon(owner, position, rotation, puff, null);
        }

        /// <summary>
        /// Counter shared by all owners. Each summon takes the next value, and MakeRoom treats a
        /// lower value as an older clone.
        /// </summary>
        private static int summoned;

        /// <summary>
        /// One clone. An escort is not a deployable: it follows its ally instead of the owner.
        /// </summary>
        public static CharacterBody Summon(CharacterBody owner, Vector3 position, Quaternion rotation, bool puff, CharacterBody escort)
        {
            // Spawning is server-only. Clients and calls made before Init get null.
            if (!NetworkServer.active || !owner || !owner.master || !cloneMasterPrefab) return null;
            // Escorts are still summoned while the owner is withdrawn. Only ordinary clones are
            // refused.
            if (!escort && Survivors.NarutoShippuden.KuramaMode.KuramaContent.Withdrawn(owner)) return null;

            // Example: an owner with 500 max health and 20 damage gives a clone 200 health and 7
            // damage, before any cloak change.
            float health = owner.maxHealth * 0.4f;
            float damage = owner.damage * 0.35f;

            // When CloakGiver returns a body, both values are changed by reference before they are
            // stored in the snapshot.
            CharacterBody cloaker = NarutoKizuna.CloakGiver(owner, position);
            if (cloaker)
                NarutoKizuna.Cloaked(ref health, ref damage);

            int order = ++summoned;
            // The clone spawns beside the summoner, ignores the team member limit, and copies the
            // owner's inventory through the Copied filter.
            var cloneMaster = new MasterSummon
            {
                masterPrefab = cloneMasterPrefab,
                position = position,
                rotation = rotation,
                summonerBodyObject = owner.gameObject,
                ignoreTeamMemberLimit = true,
                inventoryToCopy = owner.inventory,
                inventoryItemCopyFilter = Copied,
                preSpawnSetupCallback = (master) =>
                {
                    // The snapshot is attached in the pre-spawn callback, so the stats hook can
                    // find it on the clone's first stat pass.
                    var snapshot = master.gameObject.AddComponent<CloneStatsSnapshot>();
                    snapshot.maxHealth = health;
                    snapshot.damage = damage;
                    snapshot.order = order;
                    snapshot.born = Time.fixedTime;
                    snapshot.escort = escort;
                    if (escort)
                    {
                        // Each AI on an escort's master follows the escorted ally instead of the
                        // summoner.
                        foreach (BaseAI ai in master.GetComponents<BaseAI>())
                            ai.leader.gameObject = escort.gameObject;
                    }
                }
            }.Perform();

            // A failed spawn returns null, and no deployable, buff or effect is made.
            if (!cloneMaster) return null;

            CharacterBody body = cloneMaster.GetBody();

            // Only ordinary clones use the slot. Undeploying one kills its master, so a clone
            // dropped by the slot system also dies.
            if (!escort)
            {
                var deployable = cloneMaster.gameObject.AddComponent<Deployable>();
                deployable.onUndeploy = new UnityEngine.Events.UnityEvent();
                deployable.onUndeploy.AddListener(cloneMaster.TrueKill);
                owner.master.AddDeployable(deployable, cloneSlot);
            }

            if (cloaker)
                NarutoKizuna.WearCloak(body, cloaker);

            if (puff)
                Puff(position + Vector3.up, 1.2f);

            // Refreshes the owner's clone count buff now, instead of waiting for the next upkeep
            // tick.
            UpdateCount(owner);

            // Ordinary summons also call NarutoGift.Escort, which passes the same owner.
            if (!escort) Bonds.NarutoGift.Escort(owner);

            return body;
        }

        /// <summary>
        /// Room in the deployables limit for count new clones. The oldest clones go first.
        /// </summary>
        public static void MakeRoom(CharacterBody owner, int count)
        {
            // The loop kills masters and edits deployables, so it runs only on the server.
            if (!NetworkServer.active || !owner || !owner.master) return;

            List<CharacterMaster> clones = CloneMastersOf(owner.master);
            // Escorts never count against the limit: clearing them for room would
            // reap the very allies they were sent to fight beside.
            clones.RemoveAll(master => !master.GetBody() || !master.GetBody().healthComponent || !master.GetBody().healthComponent.alive || Escorting(master));
            // Ascending summon order, so the lowest index is the oldest live clone.
            clones.Sort((a, b) => a.GetComponent<CloneStatsSnapshot>().order.CompareTo(b.GetComponent<CloneStatsSnapshot>().order));

            // Example: three live clones and a request for two gives 3 + 2 - 4 = 1, so only the
            // oldest clone is killed. A result of zero or less kills none.
            int overflow = clones.Count + count - 4;
            for (int i = 0; i < overflow && i < clones.Count; i++)
            {
                Deployable deployable = clones[i].GetComponent<Deployable>();
                // The deployable is removed from the owner before the kill, so the slot count
                // drops at once.
                if (deployable) owner.master.RemoveDeployable(deployable);
                clones[i].TrueKill();
            }

            UpdateCount(owner);
        }

        /// <summary>
        /// A clone gets an item only if the game's default copy filter allows it and the item is
        /// not listed in notCopied.
        /// </summary>
        private static bool Copied(ItemIndex item)
        {
            return Inventory.defaultItemCopyFilterDelegate(item) && !notCopied.Contains(item);
        }

        public static void Puff(Vector3 position, float scale)
        {
            if (ShippudenAssets.clonePuffEffect)
            {
                // The effect goes to every client. Nothing plays when the puff asset did not load.
                EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect, new EffectData
                {
                    origin = position,
                    scale = scale,
                    genericBool = true
                }, true);
            }
        }

        /// <summary>
        /// The ground under a point, or the point itself if there is none in reach.
        /// </summary>
        public static Vector3 OnGround(Vector3 position, float above = 2f, float below = 8f)
        {
            // The ray starts 'above' over the point and runs above + below long. With the defaults
            // it tests from 2 m above to 8 m below, against world geometry only, ignoring
            // triggers.
            Ray ray = new Ray(position + Vector3.up * above, Vector3.down);
            if (Physics.Raycast(ray, out RaycastHit hit, above + below, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                return hit.point;
            return position;
        }

        /// <summary>
        /// Kills every clone master of the owner, escorts included. The death handler calls this
        /// when a player body dies.
        /// </summary>
        public static void DismissClones(CharacterMaster owner)
        {
            foreach (CharacterMaster clone in CloneMastersOf(owner))
                clone.TrueKill();
        }

        /// <summary>
        /// Every clone but the escorts.
        /// </summary>
        public static void DismissOwnClones(CharacterBody owner)
        {
            // The same clean-up as MakeRoom, but for all ordinary clones, while escorts keep
            // fighting beside their allies.
            if (!NetworkServer.active || !owner || !owner.master) return;
            foreach (CharacterMaster clone in CloneMastersOf(owner.master))
            {
                if (Escorting(clone)) continue;

                Deployable deployable = clone.GetComponent<Deployable>();
                if (deployable) owner.master.RemoveDeployable(deployable);
                clone.TrueKill();
            }
            UpdateCount(owner);
        }

        /// <summary>
        /// Mirrors the deployable count into a buff stack, capped at 4. The buff is set only when
        /// the stack differs.
        /// </summary>
        private static void UpdateCount(CharacterBody owner)
        {
            if (!owner || !owner.master) return;
            int count = Mathf.Min(owner.master.GetDeployableCount(cloneSlot), 4);
            if (owner.GetBuffCount(ShippudenBuffs.cloneCountBuff) != count)
                owner.SetBuffCount(ShippudenBuffs.cloneCountBuff.buffIndex, count);
        }

        /// <summary>
        /// Time between upkeep passes in OnFixedUpdate. Cloaked clones are credited with half of it
        /// per pass.
        /// </summary>
        private const float upkeepInterval = 0.25f;
        private static float upkeepTimer;
        /// <summary>
        /// The last fixedTime at which each owner's master redirected its clones. Used to throttle
        /// Focus to once per focusInterval.
        /// </summary>
        private static readonly Dictionary<CharacterMaster, float> lastFocus = new Dictionary<CharacterMaster, float>();

        private const float focusInterval = 0.3f;

        /// <summary>
        /// Point every clone at an enemy. Clones escorting an ally keep their
        /// own target.
        /// </summary>
        public static void Focus(CharacterMaster owner, CharacterBody enemy)
        {
            // Nothing happens unless the enemy is alive. Every AI on each ordinary clone's master
            // is retargeted.
            if (!owner || !enemy || !enemy.healthComponent || !enemy.healthComponent.alive) return;

            foreach (CharacterMaster clone in CloneMastersOf(owner))
            {
                if (Escorting(clone)) continue;

                foreach (BaseAI ai in clone.GetComponents<BaseAI>())
                    Target(ai, enemy);
            }
        }

        /// <summary>
        /// Does this clone master escort an ally that is still alive?
        /// </summary>
        public static bool Escorting(CharacterMaster master)
        {
            // A master without a snapshot, or whose ally has died, counts as not escorting. After
            // that it is tethered to its owner and can be made room for.
            CloneStatsSnapshot snapshot = master ? master.GetComponent<CloneStatsSnapshot>() : null;
            return snapshot && snapshot.escort && snapshot.escort.healthComponent && snapshot.escort.healthComponent.alive;
        }

        public static List<CharacterMaster> EscortsOf(CharacterMaster owner, CharacterBody ally)
        {
            var masters = new List<CharacterMaster>();
            foreach (CharacterMaster master in CloneMastersOf(owner))
            {
                CloneStatsSnapshot snapshot = master.GetComponent<CloneStatsSnapshot>();
                // The escorted body must match by reference and still be alive.
                if (snapshot && snapshot.escort == ally && Escorting(master))
                    masters.Add(master);
            }
            return masters;
        }

        public static void Target(BaseAI ai, CharacterBody target)
        {
            if (!ai || !target) return;
            // The enemy and its hurtbox are only replaced when the target changes. Attention is
            // refreshed on every call, so repeated calls keep the AI locked on.
            if (ai.currentEnemy.gameObject != target.gameObject)
            {
                ai.currentEnemy.gameObject = target.gameObject;
                ai.currentEnemy.bestHurtBox = target.mainHurtBox;
            }
            ai.enemyAttention = ai.enemyAttentionDuration;
        }

        /// <summary>
        /// Give everything hostile to the team around a point the decoy as target.
        /// </summary>
        public static void Taunt(Vector3 center, float radius, CharacterBody decoy, TeamIndex team, CharacterBody onlyAfter = null)
        {
            // Affects only masters on other teams, skipping TeamIndex.None, whose body's core lies
            // within the radius.
            if (!NetworkServer.active || !decoy) return;
            float radiusSq = radius * radius;
            foreach (CharacterMaster master in CharacterMaster.readOnlyInstancesList)
            {
                if (!master || master.teamIndex == team || master.teamIndex == TeamIndex.None) continue;
                CharacterBody body = master.GetBody();
                if (!body || (body.corePosition - center).sqrMagnitude > radiusSq) continue;
                foreach (BaseAI ai in master.GetComponents<BaseAI>())
                {
                    // With onlyAfter set, only AIs already fighting that body turn to the decoy.
                    if (onlyAfter && ai.currentEnemy.gameObject != onlyAfter.gameObject) continue;
                    Target(ai, decoy);
                }
            }
        }

        /// <summary>
        /// Returns the closest living body that is not on the given team and not on TeamIndex.None,
        /// or null. A body with no team component counts as an enemy.
        /// </summary>
        public static CharacterBody NearestEnemy(Vector3 point, float radius, TeamIndex team)
        {
            CharacterBody best = null;
            // Starting at radius squared with a strict comparison excludes a body exactly on the
            // radius.
            float bestSq = radius * radius;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!body || (body.teamComponent && body.teamComponent.teamIndex == team)) continue;
                if (!body.healthComponent || !body.healthComponent.alive) continue;
                if (body.teamComponent && body.teamComponent.teamIndex == TeamIndex.None) continue;
                float sq = (body.corePosition - point).sqrMagnitude;
                if (sq < bestSq)
                {
                    bestSq = sq;
                    best = body;
                }
            }
            return best;
        }

        /// <summary>
        /// Every clone within 40 m of the owner gathers a Rasengan on the enemy
        /// nearest the aim point (<see cref="CloneRasengan"/>), staggered; escorts
        /// strike their own enemy instead.
        /// </summary>
        public static void OrderRasengan(CharacterBody owner, Vector3 aimPoint)
        {
            // Aims at the enemy within 15 m of the aim point, or at the point itself when no enemy
            // is that close.
            if (!NetworkServer.active || !owner) return;
            TeamIndex team = owner.teamComponent ? owner.teamComponent.teamIndex : TeamIndex.None;
            CharacterBody nearest = NearestEnemy(aimPoint, 15f, team);
            Vector3 aimed = nearest ? nearest.corePosition : aimPoint;

            const float rangeSq = 40f * 40f;
            int order = 0;
            foreach (CharacterBody body in CloneBodiesOf(owner))
            {
                Vector3 point = aimed;
                // Escorts skip the 40 m range check and strike their own current enemy, or the
                // nearest within 45 m. An escort with neither does nothing.
                if (Escorting(body.master))
                {
                    CharacterBody enemy = EnemyOf(body) ?? NearestEnemy(body.corePosition, 45f, team);
                    if (!enemy) continue;
                    point = enemy.corePosition;
                }
                else if ((body.corePosition - owner.corePosition).sqrMagnitude > rangeSq) continue;

                EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
                // ++order staggers the delays to 0.15, 0.30, 0.45 s. This order interrupts at
                // PrioritySkill whatever state the clone is in, and sets empowered.
                if (machine) machine.SetInterruptState(new CloneRasengan { target = point, delay = 0.15f * ++order, empowered = true }, InterruptPriority.PrioritySkill);
            }
        }

        /// <summary>
        /// A dead or missing enemy cancels the order. Otherwise it strikes where the enemy's core
        /// is now.
        /// </summary>
        public static void OrderRasenganAround(CharacterBody owner, Vector3 center, float range, CharacterBody enemy)
        {
            if (!NetworkServer.active || !owner || !enemy || !enemy.healthComponent || !enemy.healthComponent.alive) return;
            OrderRasenganAt(owner, center, range, enemy.corePosition);
        }

        /// <summary>
        /// The idle clones in range strike the target, staggered.
        /// </summary>
        public static void OrderRasenganAt(CharacterBody owner, Vector3 center, float range, Vector3 target)
        {
            if (!NetworkServer.active || !owner) return;
            float rangeSq = range * range;
            int order = 0;
            foreach (CharacterBody body in CloneBodiesOf(owner))
            {
                if ((body.corePosition - center).sqrMagnitude > rangeSq) continue;
                EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
                // Unlike OrderRasengan, clones already busy in another state are skipped, and
                // escorts get no special handling.
                if (!machine || !machine.IsInMainState()) continue;
                // order++ starts the stagger at zero: 0, 0.15, 0.30 s. These strikes are not
                // empowered.
                machine.SetInterruptState(new CloneRasengan { target = target, delay = 0.15f * order++ }, InterruptPriority.PrioritySkill);
            }
        }

        public static void OrderFinisher(CharacterBody owner)
        {
            // Uses the owner's own position as the centre, with a 40 m range.
            if (owner) OrderFinisherAround(owner, owner.corePosition, 40f);
        }

        /// <summary>
        /// Every idle clone in range lunges at whatever it is fighting, or the
        /// nearest enemy.
        /// </summary>
        public static void OrderFinisherAround(CharacterBody owner, Vector3 center, float range)
        {
            if (!NetworkServer.active || !owner) return;
            TeamIndex team = owner.teamComponent ? owner.teamComponent.teamIndex : TeamIndex.None;
            float rangeSq = range * range;
            foreach (CharacterBody body in CloneBodiesOf(owner))
            {
                if ((body.corePosition - center).sqrMagnitude > rangeSq) continue;
                EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
                if (!machine || !machine.IsInMainState()) continue;
                CharacterBody enemy = EnemyOf(body);
                // 64 is 8 m squared. A clone whose enemy is farther than 8 m, or who has none,
                // lunges at the nearest enemy within 8 m instead.
                if (!enemy || (enemy.corePosition - body.corePosition).sqrMagnitude > 64f)
                    enemy = NearestEnemy(body.corePosition, 8f, team);
                // Skill priority is used here, where the Rasengan orders use PrioritySkill.
                if (enemy) machine.SetInterruptState(new CloneFinisher { target = enemy.corePosition }, InterruptPriority.Skill);
            }
        }

        /// <summary>
        /// Returns the first AI enemy on the clone's master that is a living body, or null.
        /// </summary>
        private static CharacterBody EnemyOf(CharacterBody clone)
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
        /// Prefers the stats stored at summon. A missing snapshot, or one with no health, falls
        /// back to 40% of the owner's current max health and 35% of its damage.
        /// </summary>
        private static bool CloneStats(CharacterBody body, out float maxHealth, out float damage)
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

            // Without an owner body there is no fallback, and the hook keeps the game's own
            // values.
            CharacterMaster owner = master.minionOwnership ? master.minionOwnership.ownerMaster : null;
            CharacterBody ownerBody = owner ? owner.GetBody() : null;
            if (!ownerBody) return false;

            maxHealth = ownerBody.maxHealth * 0.4f;
            damage = ownerBody.damage * 0.35f;
            return true;
        }

        /// <summary>
        /// Runs the normal stat pass first and then overwrites a clone's max health and damage, so
        /// items the clone carries do not change these two stats.
        /// </summary>
        private static void CharacterBody_RecalculateStats(On.RoR2.CharacterBody.orig_RecalculateStats orig, CharacterBody self)
        {
            orig(self);
            if (!self || !self.GetComponent<CloneTag>() || !CloneStats(self, out float maxHealth, out float damage)) return;

            // KuramaContent can change both values by reference before they are applied.
            Survivors.NarutoShippuden.KuramaMode.KuramaContent.CloneStats(self, ref maxHealth, ref damage);

            if (setMaxHealth != null && maxHealth > 0f)
            {
                setMaxHealth(self, maxHealth);
                // Lowering max health also lowers current health to match. Only the server writes
                // it, through the networked field.
                if (NetworkServer.active && self.healthComponent && self.healthComponent.health > maxHealth)
                    self.healthComponent.Networkhealth = maxHealth;
            }
            if (setDamage != null && damage > 0f) setDamage(self, damage);
        }

        /// <summary>
        /// Raised with the owner when an enemy kills one of its clones.
        /// </summary>
        public static event Action<CharacterBody> onCloneBeaten;

        /// <summary>
        /// Handles clone deaths and player deaths. Clone deaths return early, so they never reach
        /// the dismissal at the end.
        /// </summary>
        private static void OnCharacterDeath(DamageReport report)
        {
            if (!NetworkServer.active || report == null || !report.victimBody) return;
            CharacterBody body = report.victimBody;

            if (body.GetComponent<CloneTag>())
            {
                CharacterMaster master = report.victimMaster && report.victimMaster.minionOwnership ? report.victimMaster.minionOwnership.ownerMaster : null;
                CharacterBody owner = master ? master.GetBody() : null;

                // When the owner is the boss, the clone only plays the return effect toward the
                // boss. The owner gets no experience and no learning.
                if (Boss.NarutoBoss.IsBoss(owner))
                {
                    Boss.BossVfx.Return(body.corePosition, owner.gameObject, UnityEngine.Random.Range(0.6f, 1.1f));
                    return;
                }

                if (owner && owner.healthComponent && owner.healthComponent.alive)
                {
                    // Each clone death grants the owner one point, but only while the owner is
                    // alive.
                    CloneExperience.Grant(owner, 1);

                    // What the clone learned moves to the owner instead of dying
                    // with the body.
                    CloneLearning learning = body.GetComponent<CloneLearning>();
                    // The meter is zeroed after the hand-off, so the same amount cannot be handed
                    // over twice.
                    if (learning && learning.learned > 0f)
                    {
                        Learned.Add(owner, learning.learned);
                        LearnedStats.Handed(learning.learned);
                        learning.learned = 0f;
                    }

                    // Suicides, self-inflicted deaths and same-team kills do not raise
                    // onCloneBeaten.
                    if (report.attackerBody && report.attackerBody != body && report.attackerTeamIndex != report.victimTeamIndex)
                        onCloneBeaten?.Invoke(owner);
                }
                return;
            }

            // When a player body dies, all its clones go with it, escorts included.
            if (report.victimMaster && IsNaruto(body))
                DismissClones(report.victimMaster);
        }

        /// <summary>
        /// Focus-fire on what the owner hits, and the learning meter the clone's
        /// own blows fill.
        /// </summary>
        private static void OnServerDamageDealt(DamageReport report)
        {
            // Reports with no attacker master are ignored, so damage from sources without a master
            // changes nothing here.
            if (!NetworkServer.active || report == null || !report.attackerBody || !report.victimBody || !report.attackerMaster) return;

            // A clone's hit records its strike time for the idle check in upkeep, then feeds
            // learning. It never triggers focus.
            if (IsClone(report.attackerBody) && report.attackerBody != report.victimBody)
            {
                CloneActivity activity = report.attackerBody.GetComponent<CloneActivity>();
                if (activity) activity.lastStrike = Time.fixedTime;
                Learn(report);
                return;
            }

            // Only hits by a player body on another team go on. Self hits and friendly hits stop
            // here.
            if (!IsNaruto(report.attackerBody) || report.attackerBody == report.victimBody || !report.victim) return;
            if (report.victimTeamIndex == report.attackerTeamIndex) return;
            // The cut check runs before the alive check, so a killing blow still counts.
            if (report.damageInfo != null && DamageAPI.HasModdedDamageType(report.damageInfo, Learned.cut))
                Learned.Cut(report.attackerBody);
            // A killing blow does not retarget the clones.
            if (!report.victim.alive) return;
            float now = Time.fixedTime;
            // Example: hits at 1.0 s and 1.2 s focus once, at 1.0 s. The next hit at 1.3 s or
            // later retargets again.
            if (lastFocus.TryGetValue(report.attackerMaster, out float at) && now - at < focusInterval) return;
            lastFocus[report.attackerMaster] = now;
            Focus(report.attackerMaster, report.victimBody);
        }

        /// <summary>
        /// One blow's worth of learning per clone per fixed update. Damage over
        /// time and proc-chained hits never feed the learning.
        /// </summary>
        private static void Learn(DamageReport report)
        {
            DamageInfo info = report.damageInfo;
            // Hits with a zero proc coefficient and same-team hits add nothing.
            if (info == null || info.procCoefficient <= 0f || report.victimTeamIndex == report.attackerTeamIndex) return;
            // Any non-empty proc chain mask counts as a chained hit.
            if (report.dotType != DotController.DotIndex.None || (info.damageType.damageType & DamageType.DoT) != 0 || !info.procChainMask.Equals(default(ProcChainMask))) return;

            CloneLearning learning = report.attackerBody.GetComponent<CloneLearning>();
            if (!learning) return;
            // Example: two hits of proc coefficient 1 in the same fixed step add 1, not 2.
            if (learning.lastBlow == Time.fixedTime) return;

            learning.lastBlow = Time.fixedTime;
            learning.learned += info.procCoefficient;
        }

        /// <summary>
        /// Destroys every clone master at stage start, escorts included, and clears the focus
        /// throttle. Nothing carries over to the next stage.
        /// </summary>
        private static void OnServerStageBegin(Stage stage)
        {
            // A copy of the list is walked, so removals from the instance list cannot disturb the
            // loop.
            foreach (CharacterMaster master in CharacterMaster.readOnlyInstancesList.ToArray())
            {
                if (master && master.GetComponent<CloneStatsSnapshot>()) GameObject.Destroy(master.gameObject);
            }
            lastFocus.Clear();
        }

        /// <summary>
        /// Upkeep every quarter second: the clone count buff, clone age-outs,
        /// and pulling clones back to their target, their owner or their ally.
        /// </summary>
        private static void OnFixedUpdate()
        {
            // Clients do no upkeep. The server's changes reach them through networking.
            if (!NetworkServer.active) return;

            // The timer starts at zero, so the first pass runs on the first server tick. After
            // that, passes come every upkeepInterval.
            upkeepTimer -= Time.fixedDeltaTime;
            if (upkeepTimer > 0f) return;
            upkeepTimer = upkeepInterval;

            float now = Time.fixedTime;
            // Squared distances: 25 m for a clone's reach to its target, and 40 m for drift from
            // its owner or ally.
            const float reachSq = 25f * 25f;
            const float escortDriftSq = 40f * 40f;

            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList.ToArray())
            {
                if (IsNaruto(body))
                {
                    UpdateCount(body);
                }
                else if (IsClone(body) && body.master && body.master.minionOwnership && body.healthComponent && body.healthComponent.alive)
                {
                    var snapshot = body.master.GetComponent<CloneStatsSnapshot>();
                    // Kurama's cloak keeps a clone standing longer.
                    if (snapshot && Survivors.NarutoShippuden.KuramaMode.KuramaContent.Cloaked(body))
                        snapshot.born += upkeepInterval * 0.5f;
                    // Clones live 25 s. Under the cloak each 0.25 s pass adds back 0.125 s, so a
                    // clone that stays cloaked lasts about 50 s.
                    if (snapshot && now - snapshot.born > 25f)
                    {
                        Deployable deployable = body.master.GetComponent<Deployable>();
                        CharacterMaster cloneOwner = body.master.minionOwnership.ownerMaster;
                        // The deployable is removed from the owner before the kill so the slot
                        // frees at once. Escorts have no deployable to remove.
                        if (deployable && cloneOwner) cloneOwner.RemoveDeployable(deployable);
                        body.master.TrueKill();
                        continue;
                    }

                    EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
                    // A clone in the middle of an ordered action, such as a Rasengan, is neither
                    // pulled nor teleported.
                    if (machine && !machine.IsInMainState()) continue;

                    CharacterMaster owner = body.master.minionOwnership.ownerMaster;
                    CharacterBody ownerBody = owner ? owner.GetBody() : null;
                    CloneActivity activity = body.GetComponent<CloneActivity>();

                    // A clone pursues its own target; one too far away, or idle long
                    // enough, steps in close.
                    CharacterBody target = EnemyOf(body);
                    if (target)
                    {
                        // Switching to a new enemy restarts the idle clock, so a fresh target is
                        // not treated as idle.
                        if (activity && activity.lastEnemy != target.gameObject)
                        {
                            activity.lastEnemy = target.gameObject;
                            activity.lastStrike = now;
                        }
                        float distanceSq = (target.corePosition - body.corePosition).sqrMagnitude;
                        // A clone counts as idle after more than 4 s without a strike while more
                        // than 4 m from its target. 16 is 4 m squared.
                        bool idle = activity && now - activity.lastStrike > 4f && distanceSq > 16f;
                        if (distanceSq > reachSq || idle)
                        {
                            PopUpBy(body, target.footPosition, 2.5f);
                            if (activity) activity.lastStrike = now;
                        }
                    }
                    else
                    {
                        // An escort is tethered to its ally while that ally lives, and to its
                        // owner otherwise. A clone with no living tether stays where it is.
                        CharacterBody tether = snapshot && Escorting(body.master) ? snapshot.escort : ownerBody;
                        if (tether && (body.corePosition - tether.corePosition).sqrMagnitude > escortDriftSq)
                            PopUpBy(body, tether.footPosition, 2f);
                    }
                }
            }
        }

        /// <summary>
        /// Teleports the clone to a random ground spot at the given distance from the point, with a
        /// puff where it left and another where it arrived.
        /// </summary>
        private static void PopUpBy(CharacterBody clone, Vector3 point, float distance)
        {
            Vector2 bump = UnityEngine.Random.insideUnitCircle.normalized * distance;
            // Searches 2 m above to 4 m below the offset spot, then lifts the result half a metre
            // so the body does not land inside the ground.
            Vector3 spot = OnGround(point + new Vector3(bump.x, 0f, bump.y), 2f, 4f) + Vector3.up * 0.5f;
            Puff(clone.corePosition, 1f);
            RoR2.TeleportHelper.TeleportBody(clone, spot);
            Puff(spot + Vector3.up, 1f);
        }
    }
}
