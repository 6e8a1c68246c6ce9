/*
 * Two stun states that hold the boss still under the down buff for a fixed time. BossExhausted
 * follows a spent army and BossSealed follows a full seal. Each adds the buff on the server at
 * entry and removes it at exit, so the 1.5x damage and the closed seal last exactly as long as the
 * state. Only the authority returns him to main.
 */
using EntityStates;
using RoR2;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.Networking;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss;

public class BossExhausted : BossState
{
    public override void OnEnter()
    {
        base.OnEnter();
        Play("BossKneel", 1f, 0.2f, "Land");
        Say(NarutoVoiceLines.Hurt);
        // The down buff is what NarutoBossArmyGuard checks for the 1.5x damage.
        if (NetworkServer.active) NarutoBossMechanics.SetDown(characterBody, true);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        Hold();
        if (isAuthority && fixedAge >= NarutoBossValues.exhaustedTime) outer.SetNextStateToMain();
    }

    public override void OnExit()
    {
        if (NetworkServer.active) NarutoBossMechanics.SetDown(characterBody, false);
        Release(0.3f);
        base.OnExit();
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
}

public class BossSealed : FourState
{
    public override void OnEnter()
    {
        base.OnEnter();
        Play("BossFourDown", 0.8f, 0.05f, "FourLand");
        Say(NarutoVoiceLines.FourHurt, true);
        Util.PlaySound(FourTailsSounds.explosion, gameObject);
        // The flare runs on every instance, before the server-only steps below.
        NarutoBossSeal.Flare(gameObject);
        if (!NetworkServer.active) return;
        NarutoBossMechanics.SetDown(characterBody, true);
        BossStrike.Shake(characterBody.corePosition, 3f, 0.5f, 90f);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        Hold();
        // He stays down for sealedTime seconds.
        if (isAuthority && fixedAge >= NarutoBossValues.sealedTime) outer.SetNextStateToMain();
    }

    public override void OnExit()
    {
        if (NetworkServer.active) NarutoBossMechanics.SetDown(characterBody, false);
        Release(0.25f);
        base.OnExit();
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
}
