/*
 * Runs the rival boss's combat loop on the server each physics step. Damage reported through
 * Hurted is remembered per attacker, and Pick turns it into a target that Aim hands to the
 * master's AI. Each step then ends in at most one action: a leap after an unreachable target, a
 * pattern from Choose started by Begin, or a basic combo, each set as a state on the body's "Body"
 * machine. The loop only acts while that machine is idle in its main state, so a still-set
 * patternRunning or basicRunning flag tells it the last action has ended and that the next one
 * must be scheduled.
 */
using EntityStates;
using KizunaMod;
using RoR2;
using RoR2.CharacterAI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
    // The rival boss's decisions, run on the server. It picks a target by recent damage, leaps
    // after it when it is out of reach, and chooses its patterns by phase, stage, life and distance.
    public class NarutoBossBrain : MonoBehaviour
    {
        /// <summary>
        /// One entry per special move Begin can start; None is what Choose returns when nothing
        /// qualifies.
        /// </summary>
        public enum Pattern
        {
            None,
            Army,
            Squads,
            Big,
            Rendan,
            Fuma,
            Sky,
            Sweep,
            Slam,
            Fox,
            Roar,
            Hand,
            Bijuu,
            RasenShuriken,
            CloneRasengan,
            HengeFuma,
            Talk,
            Catapult,
            KcmFlash,
            KcmOrbs,
            KcmClones,
            KcmBall,
            LinkHead,
            LinkMini,
            LinkBijuu
        }

        /// <summary>
        /// It is static, so all brains share it. It is read and cleared only on a step that reaches
        /// the pattern check, after the leap check. It bypasses Choose's conditions and cooldowns,
        /// but Begin still stamps its cooldown.
        /// </summary>
        internal static Pattern forced = Pattern.None; // the next pattern, when forced from outside

        /// <summary>
        /// One remembered hit. FixedUpdate drops it after damageMemory seconds or once its body is
        /// gone.
        /// </summary>
        private struct Hurt
        {
            public float at; public CharacterBody who; public float amount;
        }

        private CharacterBody body;
        private EntityStateMachine machine;
        private KizunaRivalBoss rival;
        /// <summary>
        /// The time at which each pattern may be chosen again. A pattern absent from the map counts
        /// as ready.
        /// </summary>
        private readonly Dictionary<Pattern, float> ready = new Dictionary<Pattern, float>();
        private readonly List<Hurt> hurts = new List<Hurt>();
        /// <summary>
        /// The pattern last begun. Choose leaves it out whenever another choice exists.
        /// </summary>
        private Pattern last;
        /// <summary>
        /// apartSince is -1 while no leap is wanted; otherwise it holds when the target was first
        /// found out of reach.
        /// </summary>
        private float nextPattern, apartSince = -1f;
        /// <summary>
        /// Set when a pattern or basic is handed to the machine. Cleared on the next step the loop
        /// acts, which is how the end of that state is noticed.
        /// </summary>
        private bool patternRunning, basicRunning;
        private float nextBasic, nextLeap;
        private CharacterBody walkingAt; // whom the approach below is walking
        /// <summary>
        /// The shortest distance seen since the current approach began, and when it was seen. Stuck
        /// uses both.
        /// </summary>
        private float nearest, nearestAt;
        private CharacterBody airborne; // the body last seen off the ground
        private float airSince; // since when
        /// <summary>
        /// Set the first time Bijuu is forced below bijuuForcedBelow, so it is forced only once.
        /// </summary>
        private bool forcedBijuu;
        private bool talked; // the low-life line is spoken once
        /// <summary>
        /// basicStep counts claw attacks so phase-two claws alternate steps 0 and 1.
        /// </summary>
        private int lastPhase = 1, basicStep;
        /// <summary>
        /// Start of the current phase; KcmBall waits ballFirstAfter seconds from it.
        /// </summary>
        private float phaseAt;
        private CharacterBody target;
        private float pickedAt; // when it last switched target

        public CharacterBody Target => target;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            // May be absent; the loop then treats the boss as always in phase 1.
            rival = GetComponent<KizunaRivalBoss>();
        }

        private void Start()
        {
            machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            var now = Time.fixedTime;
            ready[Pattern.Army] = now + NarutoBossValues.armyCooldown;
            // The first pattern comes 11.4 to 14.4 seconds in (0.9 + 2.5 + 8 to 11). Army is kept
            // back for a full cooldown.
            nextPattern = now + 0.9f + 2.5f + Random.Range(8f, 11f);
        }

        internal void Hurted(CharacterBody attacker, float amount)
        {
            // A hit from nobody, or for zero or negative damage, is not recorded.
            if (!attacker || amount <= 0f) return;
            var master = attacker.master;
            var owner = master && master.minionOwnership ? master.minionOwnership.ownerMaster : null;
            // A minion's hits are credited to its owner.
            var who = owner && owner.GetBody() ? owner.GetBody() : attacker;
            hurts.Add(new Hurt { at = Time.fixedTime, who = who, amount = amount });
        }

        /// <summary>
        /// Falls back to the monster team when the body has no team component.
        /// </summary>
        private TeamIndex Team => body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Monster;

        private void FixedUpdate()
        {
            if (!NetworkServer.active || !body || !body.healthComponent || !body.healthComponent.alive) return;
            // Repeats the lookup on each step until the machine exists; until then the gate below
            // ends the step.
            if (!machine) machine = EntityStateMachine.FindByCustomName(gameObject, "Body");

            var now = Time.fixedTime;
            // Pruning comes before the gate, so old hits still expire while a long pattern runs.
            hurts.RemoveAll(hurt => now - hurt.at > NarutoBossValues.damageMemory || !hurt.who);

            // Nothing while the phase is changing, another state runs or waits, the body is
            // immune, or its AI is switched off.
            if (!machine || (rival && rival.changing) || !machine.IsInMainState() || machine.HasPendingState()
                || body.HasBuff(RoR2.RoR2Content.Buffs.Immune) || !AiOn()) return;

            var phase = rival ? rival.phase : 1;
            // Stages 1 and 2 have their own patterns, rests and basics; any other stage falls back
            // to the phase.
            var stage = NarutoBossKcm.Stage(body);
            if (phase != lastPhase)
            {
                // A new phase starts its timers afresh.
                lastPhase = phase;
                phaseAt = now;
                // Clearing the flags keeps the end-of-action code below from overwriting these
                // short phase-start timers.
                patternRunning = basicRunning = false;
                apartSince = -1f;
                nextPattern = now + 2.5f;
                nextBasic = now + 1.25f;
                nextLeap = now + 2.5f;
            }
            if (patternRunning) // the pattern has ended
            {
                patternRunning = false;
                // Rest before the next pattern: 8 to 11 s in phase 1, otherwise 7 to 10 s.
                nextPattern = now + (stage > 0 ? Random.Range(7f, 10f)
                    : phase == 1 ? Random.Range(8f, 11f) : Random.Range(7f, 10f));
                // Max keeps any later basic time already set.
                nextBasic = Mathf.Max(nextBasic, now + NarutoBossValues.patternRest);
            }
            if (basicRunning) // the basic attack has ended
            {
                basicRunning = false;
                nextBasic = Mathf.Max(nextBasic, now + (stage > 0 ? NarutoBossKcmValues.basicRest : phase == 1 ? NarutoBossValues.basicRest1 : NarutoBossValues.basicRest2));
            }

            var arena = KizunaArena.current;
            target = Pick(now);
            // Aim runs before the null check and does nothing itself when there is no target.
            Aim(target);
            if (!target) return;

            // The phase-1 line is started once life falls to talkBelow, ignoring nextPattern and
            // cooldowns.
            if (phase == 1 && !talked && Life() <= NarutoBossValues.talkBelow)
            {
                talked = true;
                Begin(Pattern.Talk, now);
                return;
            }

            // Where it stands, not the body's middle.
            var onFooting = Footing(target, now, out var ground);
            // Distance from the boss's feet to the target's ground, which is compared with the
            // reach and leap limits below.
            var apart = BossStrike.Flat(ground - body.footPosition).magnitude;
            var level = Mathf.Abs(ground.y - body.footPosition.y) <= NarutoBossValues.levelHeight;
            // A target with footing on another level, too far away, or no longer being closed in on
            // is leapt after once it has stayed so for a moment.
            if (!(onFooting && (!level || apart > NarutoBossValues.leapDistance || Stuck(now, apart))))
            {
                apartSince = -1f;
            }
            else if (apartSince < 0f)
            {
                apartSince = now;
            }
            else if (now - apartSince >= (phase == 1 ? NarutoBossValues.chaseDelay1 : NarutoBossValues.chaseDelay2) && now >= nextLeap)
            {
                apartSince = -1f;
                if (phase == 1 && level && apart <= 55f && Ready(Pattern.Catapult, now))
                    Begin(Pattern.Catapult, now);
                else
                {
                    nextLeap = now + NarutoBossValues.leapCooldown;
                    Log.Info($"the rival leaps after {target.GetDisplayName()} ({(level ? "far" : "another level")}, {apart:0} m)");
                    // Phase 2 without a stage chases the target's object with BossFoxLeaps;
                    // otherwise BossLeap aims at the footing point.
                    Do(phase != 1 && stage <= 0 ? (EntityState)new BossFoxLeaps { chase = target.gameObject }
                       : new BossLeap { destination = ground, phase = phase });
                }
                // Returning here means no pattern or basic starts on the same step as a chase.
                return;
            }

            if (forced != Pattern.None || now >= nextPattern)
            {
                var chosen = forced != Pattern.None ? forced : Choose(phase, stage, now, apart, level, arena);
                forced = Pattern.None;
                // When Choose finds nothing, nextPattern stays in the past, so the choice is
                // retried on every step while basics continue.
                if (chosen != Pattern.None) { Begin(chosen, now); return; }
            }
            // Reach is widened by the target's radius. The step 0 then 1 then 0 comes from
            // basicStep++ % 2, and only the phase-two claws use it.
            if (level && apart < NarutoBossValues.basicReach + target.radius && now >= nextBasic)
            {
                basicRunning = true;
                Do(stage == 1 ? (EntityState)new BossKcmCombo { target = target.gameObject }
                   : stage == 2 ? (EntityState)new BossLinkCombo { target = target.gameObject }
                   : phase == 1 ? (EntityState)new BossCombo { target = target.gameObject }
                   : new BossClaws { step = basicStep++ % 2, target = target.gameObject });
            }
        }

        // The ground the target stands on: its feet while grounded, otherwise the ground below it,
        // for no longer than three seconds of being airborne.
        private bool Footing(CharacterBody of, float now, out Vector3 ground)
        {
            // A grounded body resets the airborne tracking and its feet are the footing.
            ground = of.footPosition;
            var motor = of.characterMotor;
            if (motor && motor.isGrounded) { airborne = null; return true; }

            // Only one airborne body is tracked, so a new target restarts the airSettle clock.
            if (airborne != of) { airborne = of; airSince = now; }
            if (now - airSince > NarutoBossValues.airSettle) return false;

            // Casts 200 m down from half a metre above the feet, on world geometry only and
            // ignoring triggers. On a hit the tuple stores the hit point in ground and yields
            // true. On a miss ground stays at the feet and the result is false.
            return Physics.Raycast(of.footPosition + Vector3.up * 0.5f, Vector3.down,
                out var below, 200f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore)
                && (ground = below.point, true).Item2;
        }

        // Whether the approach has stopped closing in on the target for three seconds while still
        // out of reach.
        private bool Stuck(float now, float distance)
        {
            // Progress counts only when the distance drops more than 2 m below the best so far.
            // Example: best 30 m; a reading of 29 m is not progress, but 27 m resets the clock.
            if (walkingAt != target || distance < nearest - 2f)
            {
                walkingAt = target;
                nearest = distance;
                nearestAt = now;
                return false;
            }
            // Within 12 m the approach is never stuck. Do clears walkingAt, so every new state
            // restarts the tracking.
            return distance > 12f && now - nearestAt > NarutoBossValues.stuckTime;
        }

        // Whether any of the master's AI is enabled.
        private bool AiOn()
        {
            var master = body.master;
            // No master means no AI, and the loop stands still.
            if (!master) return false;
            foreach (var brain in master.GetComponents<BaseAI>()) if (brain.enabled) return true;
            return false;
        }

        private void Do(EntityState state)
        {
            walkingAt = null; // a new state starts the approach tracking afresh
            // Every action goes through here with priority Any.
            machine.SetInterruptState(state, InterruptPriority.Any);
        }

        // The foe that did the most damage in the last ten seconds, else the nearest player or foe.
        // The current target is kept for four seconds after a switch, or while its share stays
        // within sixty percent of the most.
        private CharacterBody Pick(float now)
        {
            var team = Team;
            var hurt = new Dictionary<CharacterBody, float>();
            // Sums the damage done by each attacker that is still a foe of the boss's team; hits
            // from non-foes count for nothing.
            foreach (var h in hurts) if (BossStrike.Foe(h.who, team))
                hurt[h.who] = hurt.TryGetValue(h.who, out var sum) ? sum + h.amount : h.amount;

            CharacterBody biggest = null;
            var biggestHurt = 0f;
            // The comparison is strict, so a tie keeps the attacker met first.
            foreach (var pair in hurt) if (pair.Value > biggestHurt) { biggestHurt = pair.Value; biggest = pair.Key; }
            // With no damage on record, the nearest player is taken, else the nearest foe of any
            // kind.
            if (!biggest) biggest = Nearest(true) ?? Nearest(false);

            // The current target stays while it is a foe and either targetHold has not passed
            // since the last switch or its damage is at least biggestHurt times targetSwitchShare.
            // With a share of 0.6 and a top of 1000, a target with 650 stays and one with 500 is
            // dropped. With no damage at all, 0 >= 0 keeps it.
            if (target && biggest != target && BossStrike.Foe(target, team)
                && (now - pickedAt < NarutoBossValues.targetHold || (hurt.TryGetValue(target, out var mine) ? mine : 0f) >= biggestHurt * NarutoBossValues.targetSwitchShare))
                return target;

            // pickedAt only moves when the target really changes.
            if (biggest != target) pickedAt = now;
            return biggest;
        }

        private CharacterBody Nearest(bool players)
        {
            var team = Team;
            CharacterBody best = null;
            var bestD = float.PositiveInfinity;
            foreach (var candidate in CharacterBody.readOnlyInstancesList)
            {
                if (!BossStrike.Foe(candidate, team)) continue;
                if (players && !candidate.isPlayerControlled) continue;
                // Compares squared distances between the bodies' cores, which is enough for
                // finding the smallest.
                var d = (candidate.corePosition - body.corePosition).sqrMagnitude;
                if (d < bestD) { bestD = d; best = candidate; }
            }
            return best;
        }

        // Points the master's AI at the chosen target.
        private void Aim(CharacterBody at)
        {
            var master = body.master;
            if (!master || !at) return;
            foreach (var brain in master.GetComponents<BaseAI>())
            {
                // The enemy is only replaced when it differs, but attention is refilled on every
                // step so the AI never lets the target lapse.
                if (brain.currentEnemy.gameObject != at.gameObject)
                {
                    brain.currentEnemy.gameObject = at.gameObject;
                    brain.currentEnemy.bestHurtBox = at.mainHurtBox;
                }
                brain.enemyAttention = brain.enemyAttentionDuration;
            }
        }

        private bool Ready(Pattern pattern, float now) => !ready.TryGetValue(pattern, out var at) || now >= at;

        private float Life()
        {
            var health = body.healthComponent;
            // Returns the life fraction from 0 to 1; a body with zero full health counts as whole
            // rather than dividing by zero.
            return health.fullHealth > 0f ? health.health / health.fullHealth : 1f;
        }

        // At least two army clones within forty metres of the body.
        private bool ClonesNear(CharacterBody of)
        {
            // Counts the army clones whose cores lie within 40 m (1600 squared) of the given body,
            // which Choose passes as the target.
            var near = 0;
            foreach (var clone in NarutoBossClones.Of(body, BossCloneRole.Role.Army))
                if ((clone.corePosition - of.corePosition).sqrMagnitude <= 40f * 40f) near++;
            return near >= 2;
        }

        // Picks a pattern for the phase and stage, by life, distance and cooldown.
        private Pattern Choose(int phase, int stage, float now, float distance, bool level, KizunaArena arena)
        {
            // Direct returns skip the random pick. Everything else collects the patterns whose
            // conditions and cooldowns hold, then draws one of them.
            var life = Life();
            var choices = new List<Pattern>();
            if (stage == 1)
            {
                // With no golden clones out, KcmClones is started at once when level and ready.
                if (level && NarutoBossKcm.GoldenClones(body).Count == 0 && Ready(Pattern.KcmClones, now))
                    return Pattern.KcmClones; // the clones first, when none are out
                if (level && Ready(Pattern.KcmFlash, now) && distance >= 6f)
                    choices.Add(Pattern.KcmFlash);
                // Not while the orbs are still up.
                if (Ready(Pattern.KcmOrbs, now) && (!NarutoBossKcm.orbsBuff || body.GetBuffCount(NarutoBossKcm.orbsBuff) == 0))
                    choices.Add(Pattern.KcmOrbs);
                // phaseAt is reset by phase changes only, so a stage change does not restart this
                // delay.
                if (level && Ready(Pattern.KcmBall, now) && now - phaseAt >= NarutoBossKcmValues.ballFirstAfter && distance <= 30f)
                    choices.Add(Pattern.KcmBall);
                if (Ready(Pattern.KcmClones, now) && NarutoBossKcm.GoldenClones(body).Count < NarutoBossKcmValues.clonesMax)
                    choices.Add(Pattern.KcmClones);
            }
            else if (stage == 2)
            {
                if (life <= NarutoBossKcmValues.bijuuBelow && Ready(Pattern.LinkBijuu, now))
                    choices.Add(Pattern.LinkBijuu);
                if (level && Ready(Pattern.LinkHead, now) && distance <= 25f)
                    choices.Add(Pattern.LinkHead);
                if (Ready(Pattern.LinkMini, now))
                    choices.Add(Pattern.LinkMini);
            }
            else if (phase == 1)
            {
                // While fewer than two army clones exist, Army comes before anything else once it
                // is ready.
                if (level && NarutoBossClones.Of(body, BossCloneRole.Role.Army).Count < 2 && Ready(Pattern.Army, now))
                    return Pattern.Army; // the opening gambit
                // Squads only runs inside an arena.
                if (life <= NarutoBossValues.squadsBelow && arena != null && Ready(Pattern.Squads, now))
                    choices.Add(Pattern.Squads);
                if (level && Ready(Pattern.Big, now) && distance >= NarutoBossValues.bigMinDistance && distance <= NarutoBossValues.bigMaxDistance)
                    choices.Add(Pattern.Big);
                if (level && life <= NarutoBossValues.rendanBelow && Ready(Pattern.Rendan, now) && distance <= NarutoBossValues.rendanRange)
                    choices.Add(Pattern.Rendan);
                if (level && Ready(Pattern.Fuma, now) && distance >= NarutoBossValues.fumaMinDistance)
                    choices.Add(Pattern.Fuma);
                if (life <= NarutoBossValues.skyBelow && Ready(Pattern.Sky, now)) // a third of his life
                    choices.Add(Pattern.Sky);
                if (level && life <= NarutoBossValues.rasenShurikenBelow && Ready(Pattern.RasenShuriken, now) && distance >= NarutoBossValues.rasenShurikenMinDistance && distance <= NarutoBossValues.rasenShurikenMaxDistance)
                    choices.Add(Pattern.RasenShuriken);
                // Needs no level ground, only two army clones within 40 m of the target.
                if (Ready(Pattern.CloneRasengan, now) && ClonesNear(target)) choices.Add(Pattern.CloneRasengan);
                if (level && Ready(Pattern.HengeFuma, now) && distance >= NarutoBossValues.hengeFumaMinDistance)
                    choices.Add(Pattern.HengeFuma);
                if (level && Ready(Pattern.Catapult, now) && distance >= NarutoBossValues.catapultMinDistance && distance <= NarutoBossValues.catapultMaxDistance)
                    choices.Add(Pattern.Catapult);
            }
            else
            {
                // Forced Bijuu ignores its cooldown, though Begin still sets one.
                if (!forcedBijuu && life <= NarutoBossValues.bijuuForcedBelow) { forcedBijuu = true; return Pattern.Bijuu; } // once
                if (life <= NarutoBossValues.bijuuBelow && Ready(Pattern.Bijuu, now)) choices.Add(Pattern.Bijuu);
                if (level && Ready(Pattern.Sweep, now) && distance <= 30f) choices.Add(Pattern.Sweep);
                if (level && Ready(Pattern.Slam, now) && distance <= 30f) choices.Add(Pattern.Slam); // the claw-slam
                if (Ready(Pattern.Fox, now)) // the fox needs no level ground
                    choices.Add(Pattern.Fox);
                if (level && Ready(Pattern.Roar, now))
                    choices.Add(Pattern.Roar);
                if (level && Ready(Pattern.Hand, now) && distance >= NarutoBossValues.handMinDistance && distance <= NarutoBossValues.handMaxDistance)
                    choices.Add(Pattern.Hand);
            }
            // Example: choices Sweep and Slam with Slam last leaves Sweep. A single choice may
            // repeat.
            if (choices.Count > 1) choices.Remove(last); // not the one it just used
            // The integer Random.Range excludes its upper bound, so each remaining choice is
            // equally likely.
            return choices.Count > 0 ? choices[Random.Range(0, choices.Count)] : Pattern.None;
        }

        /// <summary>
        /// Patterns with no entry, such as Talk, get five seconds.
        /// </summary>
        private static float Cooldown(Pattern pattern) => pattern switch
        {
            Pattern.Army => NarutoBossValues.armyCooldown, Pattern.Squads => NarutoBossValues.squadsCooldown, Pattern.Big => NarutoBossValues.bigCooldown,
            Pattern.Rendan => NarutoBossValues.rendanCooldown, Pattern.Fuma => NarutoBossValues.fumaCooldown,
            Pattern.Sky => NarutoBossValues.skyCooldown, Pattern.Sweep => NarutoBossValues.sweepCooldown, Pattern.Slam => NarutoBossValues.slamCooldown, Pattern.Fox => NarutoBossValues.foxCooldown,
            Pattern.Roar => NarutoBossValues.roarCooldown, Pattern.Hand => NarutoBossValues.handCooldown, Pattern.Bijuu => NarutoBossValues.bijuuCooldown,
            Pattern.RasenShuriken => NarutoBossValues.rasenShurikenCooldown, Pattern.CloneRasengan => NarutoBossValues.cloneRasenganCooldown, Pattern.HengeFuma => NarutoBossValues.hengeFumaCooldown,
            Pattern.Catapult => NarutoBossValues.catapultCooldown,
            Pattern.KcmFlash => NarutoBossKcmValues.flashCooldown, Pattern.KcmOrbs => NarutoBossKcmValues.orbsCooldown, Pattern.KcmClones => NarutoBossKcmValues.clonesCooldown, Pattern.KcmBall => NarutoBossKcmValues.ballCooldown,
            Pattern.LinkHead => NarutoBossKcmValues.headCooldown, Pattern.LinkMini => NarutoBossKcmValues.miniCooldown, Pattern.LinkBijuu => NarutoBossKcmValues.bijuuCooldown,
            _ => 5f
        };

        private void Begin(Pattern pattern, float now)
        {
            // The cooldown, last and the running flag are set before the state is built.
            ready[pattern] = now + Cooldown(pattern);
            last = pattern;
            patternRunning = true;
            // With no target the moves still start, with a null target object. Army, Squads, Fox
            // and Roar take no target.
            var targetObject = target ? target.gameObject : null;
            var state = pattern switch
            {
                Pattern.Army => (EntityState)new BossArmy(),
                Pattern.Squads => new BossSquads(),
                Pattern.Big => new BossBigRasengan { target = targetObject },
                Pattern.Rendan => new BossRendan { target = targetObject },
                Pattern.Fuma => new BossFuma { target = targetObject },
                Pattern.Sky => new BossSkyJump { target = targetObject },
                Pattern.Sweep => new BossSweep { target = targetObject },
                Pattern.Slam => new BossSlam { target = targetObject },
                Pattern.Fox => new BossFoxLeaps(),
                Pattern.Roar => new BossRoar(),
                Pattern.Hand => new BossHand { target = targetObject },
                Pattern.Bijuu => new BossBijuu { target = targetObject },
                Pattern.RasenShuriken => new BossRasenShuriken { target = targetObject },
                Pattern.CloneRasengan => new BossCloneRasengans { target = targetObject },
                Pattern.HengeFuma => new BossHengeFuma { target = targetObject },
                Pattern.Talk => new BossTalk { target = targetObject },
                Pattern.Catapult => new BossCatapult { target = targetObject },
                Pattern.KcmFlash => new BossKcmFlash { target = targetObject },
                Pattern.KcmOrbs => new BossKcmRasenrangan { target = targetObject },
                Pattern.KcmClones => new BossKcmClones { target = targetObject },
                Pattern.KcmBall => new BossKcmBall { target = targetObject },
                Pattern.LinkHead => new BossLinkHead { target = targetObject },
                Pattern.LinkMini => new BossLinkMini { target = targetObject },
                Pattern.LinkBijuu => new BossLinkBijuu { target = targetObject },
                _ => null
            };
            if (state == null) return;
            Log.Info($"the rival: {pattern} at {(target ? target.GetDisplayName() : "no one")}");
            Do(state);
        }

        // Player-controlled foes, or the other foes when there are none.
        public static List<CharacterBody> Foes(TeamIndex team)
        {
            // Players win over other foes; the list is empty when the team has no foes.
            var players = new List<CharacterBody>();
            var others = new List<CharacterBody>();
            foreach (var candidate in CharacterBody.readOnlyInstancesList)
                if (BossStrike.Foe(candidate, team))
                    (candidate.isPlayerControlled ? players : others).Add(candidate);
            return players.Count > 0 ? players : others;
        }
    }

    // Marks a clone with the part it plays.
    public class BossCloneRole : MonoBehaviour
    {
        public enum Role
        {
            Army,
            Squad,
            Ring,
            Henge
        }
        /// <summary>
        /// Defaults to Army, the enum's first value, unless set.
        /// </summary>
        public Role role;
    }
}
