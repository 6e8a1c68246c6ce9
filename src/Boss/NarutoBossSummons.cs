/*
 * Two summoning states on one timeline: a 1.1 s seal animation with the boss held, a single call
 * at 0.35 s that acts only on the server, then a return to main by the authority. BossArmy drops
 * army clones around him facing a shared point, and BossSquads starts a squad run.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss;

public class BossArmy : BossState
{
    private const float duration = 1.1f;
    /// <summary>
    /// Set on the first tick past 0.35 s, so the summon happens once per entry.
    /// </summary>
    private bool called;

    public override void OnEnter()
    {
        base.OnEnter();
        Play("BossSeal", duration, 0.1f, "ShadowSeal");
        Say(NarutoVoiceLines.MultiClone, true);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        Hold();
        if (!called && fixedAge >= 0.35f)
        {
            called = true;
            if (NetworkServer.active)
            {
                int players = Run.instance ? Mathf.Max(1, Run.instance.livingPlayerCount) : 1;
                // For example, with 4 base clones, 2 per extra player, 3 living players and 1
                // clone standing, the count is 4 + 2 × 2 − 1 = 7.
                int count = NarutoBossValues.armyClones + NarutoBossValues.armyPerPlayer * (players - 1) - NarutoBossClones.Of(characterBody, BossCloneRole.Role.Army).Count;
                // At least two spots are asked for even when the army is already full. Each clone
                // faces the returned point along the flat line from its spot.
                foreach (var spot in NarutoBossClones.ArmySpots(characterBody, Mathf.Max(2, count), out var facing))
                    NarutoBossClones.Drop(characterBody, spot, BossStrike.Flat(facing - spot));
            }
        }
        if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
    }

    public override void OnExit()
    {
        Release(0.2f);
        base.OnExit();
    }

    /// <summary>
    /// PrioritySkill is lower than the Death floor of the dash and stun states.
    /// </summary>
    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
}

public class BossSquads : BossState
{
    private const float duration = 1.1f;
    private bool called;

    public override void OnEnter()
    {
        base.OnEnter();
        Play("BossSeal", duration, 0.1f, "ShadowSeal");
        Say(NarutoVoiceLines.MultiClone, true);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        Hold();
        if (!called && fixedAge >= 0.35f)
        {
            called = true;
            if (NetworkServer.active) NarutoBossClones.SquadRun.Begin(characterBody);
        }
        if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
    }

    public override void OnExit()
    {
        Release(0.2f);
        base.OnExit();
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
}
