/*
 * Summons and manages the boss's shadow-clone minions on the server. Summon builds a clone master
 * with a stats snapshot and a role tag, and the other helpers find, drop, place or kill clones by
 * walking the masters the boss owns. SquadRun is a short-lived GameObject that places three-clone
 * squads at arena stations, counts fixed time toward timed kunai volleys whose visuals and damage
 * are scheduled through BossStrike.After, and finally kills its clones. The three entity states
 * pin a clone in place, play a throw then fall back to a stand, or turn and kick a prey before
 * handing the clone back to its AI. Callers fill a state's fields before SetInterruptState, and
 * the serialize overrides carry those fields to clients.
 */
using System.Collections.Generic;
using EntityStates;
using KizunaMod;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using UnityEngine.Networking;
using CloneStatsSnapshot = NarutoShippudenMod.Survivors.NarutoShippuden.Clones.CloneStatsSnapshot;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    /// <summary>Clone summons used in boss fights: kunai-throwing squads and henge decoys. Clones are ordinary
    /// shadow-clone masters whose stats scale with the boss's level. Each carries a <see cref="BossCloneRole"/>
    /// so it can be found and dismissed by role.</summary>
    public static class NarutoBossClones
    {
        /// <summary>A clone of the boss at the given feet point. Health is <paramref name="health"/> when positive,
        /// otherwise it scales with the boss's level, as does damage.</summary>
        public static CharacterBody Summon(CharacterBody boss, Vector3 feet, Vector3 forward, BossCloneRole.Role role, float health = -1f)
        {
            // Summoning runs on the server only; it returns null when not on the server, when the
            // boss or its master is missing, or when the clone prefab is not loaded, so every
            // caller null-checks the result.
            if (!NetworkServer.active || !boss || !boss.master || !ShadowClones.cloneMasterPrefab) return null;
            // Level is floored at 1 so the growth terms never go negative; at level 5, for
            // example, health is cloneHealth + 4 × cloneLevelHealth unless a positive health is
            // passed in.
            float level = Mathf.Max(1f, boss.level);
            float maxHealth = health > 0f ? health : NarutoBossValues.cloneHealth + NarutoBossValues.cloneLevelHealth * (level - 1f);
            float damage = NarutoBossValues.cloneDamage + NarutoBossValues.cloneLevelDamage * (level - 1f);
            // Flattening keeps the clone upright; a vertical or zero forward has nearly no length
            // once flattened and falls back to the identity rotation.
            forward.y = 0f;
            Quaternion rotation = forward.sqrMagnitude > 0.01f ? Quaternion.LookRotation(forward.normalized) : Quaternion.identity;
            // The clone joins the boss's team, or Monster when the boss has no team component, and
            // ignoreTeamMemberLimit lets it spawn past the team's member cap.
            CharacterMaster master = new MasterSummon
            {
                masterPrefab = ShadowClones.cloneMasterPrefab,
                position = feet,
                rotation = rotation,
                summonerBodyObject = boss.gameObject,
                teamIndexOverride = boss.teamComponent ? boss.teamComponent.teamIndex : TeamIndex.Monster,
                ignoreTeamMemberLimit = true,
                useAmbientLevel = true,
                preSpawnSetupCallback = m =>
                {
                    // These components are added in the pre-spawn callback, so they are on the
                    // master before its body spawns; maxHealth and damage are the values computed
                    // above, and born records the summon time.
                    CloneStatsSnapshot stats = m.gameObject.AddComponent<CloneStatsSnapshot>();
                    stats.maxHealth = maxHealth;
                    stats.damage = damage;
                    stats.born = Time.fixedTime;
                    m.gameObject.AddComponent<BossCloneRole>().role = role;
                }
            }.Perform();
            // Perform can fail, and then there is no clone to return.
            if (!master) return null;
            // Army clones keep their AI; every other role is driven by scripted states set right
            // after the summon.
            if (role != BossCloneRole.Role.Army)
            {
                // Clone AI drives body intent — without disabling it we'd fight for control of the body the
                // interrupt states just set.
                foreach (BaseAI ai in master.GetComponents<BaseAI>()) ai.enabled = false;
            }
            CharacterBody body = master.GetBody();
            // Fall damage is ignored because Drop spawns clones high above the ground.
            if (body) body.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
            return body;
        }

        /// <summary>Every living clone of this boss, optionally of one role.</summary>
        public static List<CharacterBody> Of(CharacterBody boss, BossCloneRole.Role? role = null)
        {
            // An empty list comes back when the boss or its master is missing.
            List<CharacterBody> result = new List<CharacterBody>();
            CharacterMaster owner = boss ? boss.master : null;
            if (!owner) return result;
            foreach (CharacterMaster master in CharacterMaster.readOnlyInstancesList)
            {
                // A clone belongs to this boss when its minion owner is the boss's master; other
                // minions have no BossCloneRole and are skipped.
                if (!master || !master.minionOwnership || master.minionOwnership.ownerMaster != owner) continue;
                BossCloneRole tag = master.GetComponent<BossCloneRole>();
                if (!tag || (role.HasValue && tag.role != role.Value)) continue;
                CharacterBody body = master.GetBody();
                // Dead or bodiless clones are left out, so the list holds only live clones.
                if (body && body.healthComponent && body.healthComponent.alive) result.Add(body);
            }
            return result;
        }

        /// <summary>Kills every clone of the boss, optionally sending their chakra back to the boss first.</summary>
        public static void DismissAll(CharacterBody boss, bool chakraBack)
        {
            // Of is called without a role, so clones of every role are dismissed, and each chakra
            // return gets its own random value between 0.6 and 1.1.
            foreach (CharacterBody clone in Of(boss))
            {
                if (chakraBack) BossVfx.Return(clone.corePosition, boss.gameObject, Random.Range(0.6f, 1.1f));
                // TrueKill on the master removes the clone outright.
                if (clone.master) clone.master.TrueKill();
            }
        }

        /// <summary>One army clone dropped from above a feet point, with a puff and the clone-arrive state so the
        /// drop reads as a clone appearing.</summary>
        public static CharacterBody Drop(CharacterBody boss, Vector3 feet, Vector3 facing)
        {
            // The clone spawns armyDrop metres above the feet point and falls to the ground.
            CharacterBody body = Summon(boss, feet + Vector3.up * NarutoBossValues.armyDrop, facing, BossCloneRole.Role.Army);
            if (!body) return null;
            ShadowClones.Puff(body.corePosition, 1.2f);
            EntityStateMachine bodyState = EntityStateMachine.FindByCustomName(body.gameObject, "Body");
            // Death priority lets the arrive state replace whatever state the body spawned in.
            if (bodyState) bodyState.SetInterruptState(new CloneArrive(), InterruptPriority.Death);
            return body;
        }

        /// <summary>Where clones can stand: ground points on a ring just inside the arena wall when the boss is on
        /// the arena floor, otherwise on a ring around the boss.</summary>
        public static List<Vector3> ArmySpots(CharacterBody boss, int count, out Vector3 center)
        {
            KizunaArena arena = KizunaArena.current;
            // The floor check uses a 4 m tolerance; off the arena, or with no arena, the ring is
            // centred on the boss.
            bool inside = arena != null && arena.OnFloor(boss.footPosition, 4f);
            center = inside ? arena.center : boss.footPosition;
            // Inside the arena the ring is the arena radius minus 5, but at least 6; for a radius
            // of 30 that gives 25, and each spot lands 18.75 to 25 m from the centre. Off the
            // arena the ring is 14 m.
            float ring = inside ? Mathf.Max(6f, arena.radius - 5f) : 14f;
            List<Vector3> spots = new List<Vector3>();
            float start = Random.Range(0f, 360f);
            for (int i = 0; i < count; i++)
            {
                // Spots are spread evenly from a random start with ±12° jitter; for count 4 and
                // start 10° the angles are near 10°, 100°, 190° and 280°.
                float angle = (start + 360f * i / count + Random.Range(-12f, 12f)) * Mathf.Deg2Rad;
                float distance = ring * Random.Range(0.75f, 1f);
                // The probe starts 6 m up and casts 18 m down, so ground up to 12 m below centre
                // height is found; a miss drops that spot, so the list can be shorter than count.
                Vector3 wanted = center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * distance + Vector3.up * 6f;
                if (Physics.Raycast(wanted, Vector3.down, out RaycastHit hit, 18f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)) spots.Add(hit.point);
            }
            return spots;
        }

        /// <summary>A henge decoy: puffs at the given point, then a clone appears behind the nearest foe within
        /// 60 m (players preferred) and kicks it.</summary>
        public static void Henge(CharacterBody boss, Vector3 at)
        {
            if (!boss) return;
            TeamIndex team = boss.teamComponent ? boss.teamComponent.teamIndex : TeamIndex.Monster;
            CharacterBody prey = null;
            float nearest = float.PositiveInfinity;
            bool player = false;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!BossStrike.Foe(body, team)) continue;
                float distance = (body.corePosition - at).sqrMagnitude;
                // 3600 is 60 squared, which matches the squared distance.
                if (distance > 3600f) continue;
                // Once a player is chosen, non-players are skipped.
                if (player && !body.isPlayerControlled) continue;
                // The first player found replaces a non-player even if it is farther; after that
                // the nearest player wins.
                if (distance < nearest || (body.isPlayerControlled && !player))
                {
                    nearest = distance;
                    prey = body;
                    player = body.isPlayerControlled;
                }
            }
            // The decoy puff plays even when no prey is found.
            ShadowClones.Puff(at, 3f);
            if (!prey) return;
            // The clone is placed along the prey's own facing when it has one, otherwise along the
            // line from the puff point to the prey.
            Vector3 facing = prey.characterDirection ? prey.characterDirection.forward : BossStrike.Flat(prey.corePosition - at);
            // A facing that is near zero once flattened falls back to world forward.
            facing = BossStrike.Flat(facing).sqrMagnitude > 0.01f ? BossStrike.Flat(facing).normalized : Vector3.forward;
            // The spot is 2.2 m behind the prey, then grounded.
            Vector3 spot = BossVfx.Ground(prey.footPosition - facing * 2.2f, 3f, 6f);
            CharacterBody clone = Summon(boss, spot, facing, BossCloneRole.Role.Henge);
            if (!clone) return;
            ShadowClones.Puff(clone.corePosition, 1.2f);
            EntityStateMachine state = EntityStateMachine.FindByCustomName(clone.gameObject, "Body");
            // The henge state gets the boss and prey; Death priority overrides the spawn state.
            if (state) state.SetInterruptState(new BossCloneHenge { boss = boss, target = prey.gameObject }, InterruptPriority.Death);
        }

        /// <summary>Squads of three clones stand at the arena's stations. Each volley one clone per squad throws
        /// kunai at a foe, the squads taking foes in turn; after the last volley the clones are dismissed.</summary>
        public class SquadRun : MonoBehaviour
        {
            private const int volleys = 3;

            private class Squad
            {
                public Vector3 station;
                public List<CharacterBody> clones = new List<CharacterBody>();
            }

            private CharacterBody boss;
            private readonly List<Squad> squads = new List<Squad>();
            private int volley;
            private float next;
            private float age;
            private bool done;

            public static void Begin(CharacterBody boss)
            {
                KizunaArena arena = KizunaArena.current;
                if (!NetworkServer.active || !boss || arena == null) return;
                SquadRun run = new GameObject("NarutoBossSquads").AddComponent<SquadRun>();
                run.boss = boss;
                // The arena's stations are copied; with three or more living players, extra
                // stations midway between each head and hand pair are added.
                List<Vector3> stations = new List<Vector3>(arena.Stations);
                if (Run.instance && Run.instance.livingPlayerCount >= 3)
                {
                    int pairs = Mathf.Min(arena.heads.Length, arena.hands.Length);
                    for (int i = 0; i < pairs; i++) stations.Add(Vector3.Lerp(arena.heads[i], arena.hands[i], 0.5f));
                }
                foreach (Vector3 station in stations) run.squads.Add(run.Place(station, arena.center));
                // The first volley fires 0.6 s after the run begins.
                run.next = 0.6f;
            }

            /// <summary>Three clones side by side at the station, facing the pillar.</summary>
            private Squad Place(Vector3 station, Vector3 pillar)
            {
                Squad squad = new Squad { station = station };
                Vector3 inward = BossStrike.Flat(pillar - station).normalized;
                Vector3 ringAxis = Vector3.Cross(Vector3.up, inward);
                // For indices 0, 1 and 2 the offsets are −2.2, 0 and 2.2 m along the axis at right
                // angles to inward.
                for (int i = 0; i < NarutoBossValues.squadClones; i++)
                {
                    Vector3 spot = BossVfx.Ground(station + ringAxis * (i - 1f) * 2.2f, 8f, 20f);
                    CharacterBody clone = Summon(boss, spot, inward, BossCloneRole.Role.Squad);
                    // A failed summon is skipped, so a squad can have fewer clones.
                    if (!clone) continue;
                    ShadowClones.Puff(clone.corePosition, 1.4f);
                    EntityStateMachine state = EntityStateMachine.FindByCustomName(clone.gameObject, "Body");
                    if (state) state.SetInterruptState(new BossCloneStand { anchor = spot, facing = inward }, InterruptPriority.Death);
                    squad.clones.Add(clone);
                }
                return squad;
            }

            private void FixedUpdate()
            {
                // The run ends at once if it is no longer on the server or the boss is gone or
                // dead.
                if (!NetworkServer.active || !boss || !boss.healthComponent || !boss.healthComponent.alive)
                {
                    Finish();
                    return;
                }
                age += Time.fixedDeltaTime;
                // Dead clones are pruned each tick, so the thrower is always picked from live
                // clones and empty squads are skipped.
                foreach (Squad squad in squads) squad.clones.RemoveAll(c => !c || !c.healthComponent || !c.healthComponent.alive);
                if (done)
                {
                    if (age >= next) Finish();
                    return;
                }
                if (age < next) return;
                // After the last volley the run waits 3 s before dismissal, past the 1.5 s at
                // which the last kunai land.
                if (volley >= volleys)
                {
                    done = true;
                    next = age + 1.5f + 1.5f;
                    return;
                }
                volley++;
                next = age + NarutoBossValues.volleyGap;
                List<CharacterBody> foes = NarutoBossBrain.Foes(boss.teamComponent ? boss.teamComponent.teamIndex : TeamIndex.Monster);
                // With no foes the volley is still counted but nothing is thrown.
                if (foes.Count == 0) return;

                int spread = 0;
                foreach (Squad squad in squads)
                {
                    if (squad.clones.Count == 0) continue;
                    // Foes rotate by (spread + volley) modulo the foe count; with two foes on
                    // volley 1, the first squad takes foes[1] and the second foes[0], and volley 2
                    // swaps them. spread grows only for squads that still have clones.
                    CharacterBody foe = foes[(spread++ + volley) % foes.Count];
                    Vector2 jitter = Random.insideUnitCircle * 2.5f;
                    // The aim point is jittered up to 2.5 m around the foe's feet and then
                    // grounded.
                    Vector3 surface = BossVfx.Ground(foe.footPosition + new Vector3(jitter.x, 0f, jitter.y), 3f, 10f);
                    float windup = 0.2f;
                    float flight = 1.5f - windup;
                    // The same seed goes to the visual and to KunaiPoint, so damage lands where
                    // the kunai are drawn.
                    uint seed = (uint)Random.Range(1, int.MaxValue);
                    // One random clone throws; all clones in the squad face the target, and only
                    // the thrower may get the airborne throw, with a 50% chance.
                    CharacterBody thrower = squad.clones[Random.Range(0, squad.clones.Count)];
                    foreach (CharacterBody clone in squad.clones)
                    {
                        EntityStateMachine state = EntityStateMachine.FindByCustomName(clone.gameObject, "Body");
                        if (state) state.SetInterruptState(new BossCloneThrow { target = surface, air = clone == thrower && Random.value < 0.5f }, InterruptPriority.Death);
                    }
                    // The launch point is captured now, 0.6 m above the thrower's core.
                    Vector3 from = thrower.corePosition + Vector3.up * 0.6f;
                    CharacterBody owner = boss;
                    // The visual starts after the 0.2 s windup and flies 1.3 s, so it lands at 1.5
                    // s, when the damage runs.
                    BossStrike.After(windup, () => BossVfx.Kunai(from, surface, NarutoBossValues.volleyRadius, flight, seed));
                    BossStrike.After(1.5f, () =>
                    {
                        // The boss is captured; if it is gone by then, no damage is dealt.
                        if (!owner) return;
                        for (int i = 0; i < NarutoBossValues.kunaiPerVolley; i++)
                        {
                            Vector3 point = BossVfx.KunaiPoint(surface, NarutoBossValues.volleyRadius, seed, i);
                            BossStrike.Hit(owner, body => BossStrike.InCircle(point, NarutoBossValues.kunaiRadius, body, 3f, 2f), NarutoBossValues.kunaiDamage, null, DamageTypeCombo.Generic, 0.5f, null, null);
                        }
                    });
                }
            }

            /// <summary>The run has ended (or the boss has died): every squad clone is killed.</summary>
            private void Finish()
            {
                // Clones still alive are killed, then the runner object removes itself.
                foreach (Squad squad in squads)
                {
                    foreach (CharacterBody clone in squad.clones)
                    {
                        if (clone && clone.master) clone.master.TrueKill();
                    }
                }
                squads.Clear();
                Destroy(gameObject);
            }
        }
    }

    /// <summary>Shared stand for choreography clones — hold the anchor, face the given direction.</summary>
    public class BossCloneStand : EntityStates.BaseState
    {
        public Vector3 anchor;
        public Vector3 facing;
        public bool ring;

        public override void OnEnter()
        {
            base.OnEnter();
            // ring selects a separate looping animation at 1.5× rate; otherwise BufferEmpty clears
            // the override layer.
            PlayCrossfade("FullBody, Override", ring ? "BossRendan" : "BufferEmpty", "Roll.playbackRate", ring ? 1.5f : 1f, 0.1f);
            if (characterDirection && facing.sqrMagnitude > 0.01f) characterDirection.forward = facing;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Facing is set again every tick so nothing else can turn the clone.
            if (characterDirection && facing.sqrMagnitude > 0.01f) characterDirection.forward = facing;
            if (!isAuthority || !characterMotor) return;
            characterMotor.moveDirection = Vector3.zero;
            characterMotor.velocity = Vector3.zero;
            // The clone snaps back when it drifts more than 0.5 m, since 0.25 is that distance
            // squared.
            if ((characterMotor.Motor.TransientPosition - anchor).sqrMagnitude > 0.25f) characterMotor.Motor.SetPosition(anchor);
        }

        /// <summary>
        /// Only Death-priority interrupts replace it, and the summon and squad code use exactly
        /// that priority.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;

        /// <summary>
        /// All three fields are written so remote copies stand at the same anchor and play the same
        /// animation.
        /// </summary>
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(anchor);
            writer.Write(facing);
            writer.Write(ring);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            anchor = reader.ReadVector3();
            facing = reader.ReadVector3();
            ring = reader.ReadBoolean();
        }
    }

    /// <summary>One squad clone's throw: face the target, play the throw (grounded or airborne) while holding
    /// position, then return to a stand. The target is sent over the network.</summary>
    public class BossCloneThrow : EntityStates.BaseState
    {
        public Vector3 target;
        public bool air;
        private Vector3 anchor;
        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            // The anchor is the position at entry, held for the whole throw.
            anchor = characterMotor ? characterMotor.Motor.TransientPosition : transform.position;
            // The airborne throw lasts 0.8 s and the grounded one 0.9 s; the same value drives the
            // animation and the exit time.
            duration = air ? 0.8f : 0.9f;
            PlayCrossfade("FullBody, Override", air ? "BossAirThrow" : "BossThrow", "Roll.playbackRate", duration, 0.05f);
            Util.PlaySound(ShippudenSounds.fumaThrow, gameObject);
            // Facing is flattened so the clone turns only about the vertical axis.
            Vector3 toward = BossStrike.Flat(target - transform.position);
            if (characterDirection && toward.sqrMagnitude > 0.01f) characterDirection.forward = toward.normalized;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority moves the body; clients just animate.
            if (!isAuthority) return;
            if (characterMotor)
            {
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = Vector3.zero;
                if ((characterMotor.Motor.TransientPosition - anchor).sqrMagnitude > 0.25f) characterMotor.Motor.SetPosition(anchor);
            }
            // At the end the clone returns to a stand at the same anchor, facing wherever it ended
            // up.
            if (fixedAge >= duration)
                outer.SetNextState(new BossCloneStand { anchor = anchor, facing = characterDirection ? characterDirection.forward : transform.forward });
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(target);
            writer.Write(air);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            target = reader.ReadVector3();
            air = reader.ReadBoolean();
        }
    }

    /// <summary>The henge decoy turns to its prey, then kicks it away. Afterwards its role becomes army and its
    /// AI is switched back on.</summary>
    public class BossCloneHenge : EntityStates.BaseState
    {
        private const float hitShare = 0.3f;
        private const float duration = 1.1f;

        public CharacterBody boss;
        public GameObject target;
        private bool kicked;

        public override void OnEnter()
        {
            base.OnEnter();
            Face();
        }

        private void Face()
        {
            if (!target || !characterDirection) return;
            Vector3 toward = BossStrike.Flat(target.transform.position - transform.position);
            if (toward.sqrMagnitude > 0.01f) characterDirection.forward = toward.normalized;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (characterMotor && isAuthority) characterMotor.moveDirection = Vector3.zero;
            // For the first 0.4 s the clone keeps turning to follow the prey.
            if (fixedAge < 0.4f)
            {
                Face();
                return;
            }
            // The kick starts only once, on the first tick past 0.4 s.
            if (!kicked)
            {
                kicked = true;
                PlayCrossfade("FullBody, Override", "BossKick", "Roll.playbackRate", duration, 0.05f);
                Util.PlaySound(ShippudenSounds.comboSwing, gameObject);
                // Damage is dealt only on the server, 0.33 s after the kick starts, so about 0.73
                // s into the state. Position and facing are captured at kick time, so moving
                // afterwards does not shift the hit sector.
                if (NetworkServer.active && boss)
                {
                    Vector3 forward = characterDirection ? characterDirection.forward : transform.forward;
                    Vector3 at = characterBody.corePosition;
                    CharacterBody owner = boss;
                    BossStrike.After(0.33f, () =>
                    {
                        if (!owner) return;
                        BossStrike.Hit(owner, body => BossStrike.InSector(at, forward, NarutoBossValues.hengeRadius, 75f, body, 6f), NarutoBossValues.hengeDamage,
                            body => forward * NarutoBossValues.hengeForce + Vector3.up * 600f, DamageTypeCombo.GenericUtility, 1f,
                            null, ShippudenAssets.hitSparkEffect);
                    });
                }
            }
            // From 1.5 s the state ends on the authority.
            if (isAuthority && fixedAge >= 1.5f)
            {
                // Prey kicked away — the clone stays in the field as an ordinary army clone.
                if (NetworkServer.active && characterBody.master)
                {
                    // The role switches to Army, so Of with an Army filter now counts this clone.
                    BossCloneRole tag = characterBody.master.GetComponent<BossCloneRole>();
                    if (tag) tag.role = BossCloneRole.Role.Army;
                    // Hands body intent back to the minion AI.
                    foreach (BaseAI ai in characterBody.master.GetComponents<BaseAI>()) ai.enabled = true;
                }
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            // Fading back to BufferEmpty clears the kick from the override layer, however the
            // state ends.
            PlayCrossfade("FullBody, Override", "BufferEmpty", 0.2f);
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The target is sent as a networked object reference; ReadGameObject resolves it on
            // the other side.
            writer.Write(target);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            target = reader.ReadGameObject();
        }
    }
}
