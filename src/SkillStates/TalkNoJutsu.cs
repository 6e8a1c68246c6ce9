/*
 * Holds the character in a talk pose for up to 3 seconds, frozen in place and given hidden
 * invincibility on the server. Every 0.4 s the server stuns nearby ordinary enemies for the
 * remaining time and gives them the listening buff. Every 0.25 s, each copy calls
 * ListenBubble.Show so bubbles appear over buffed bodies. The authority ends the state when jump
 * or skill3 is pressed after 0.2 s, when moving or using another skill after 0.5 s, or at 3 s.
 */
using EntityStates;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;

public class TalkNoJutsu : BaseSkillState
{
    /// <summary>
    /// Presses during the first 0.2 s don't end the talk.
    /// </summary>
    private const float minimumAge = .2f;
    private const float bubbleScan = .25f;
    private const float duration = 3f;

    /// <summary>
    /// Starts at 0, so the first Hold runs on the first server fixed update.
    /// </summary>
    private float nextHold;
    private float nextScan;
    private TalkPose pose;

    public override void OnEnter()
    {
        base.OnEnter();
        if (isAuthority) SkillCancel.CancelCombo(gameObject);

        var animator = GetModelAnimator();
        if (animator) animator.SetFloat("Roll.playbackRate", 1);
        PlayCrossfade("FullBody, Override", "TalkStand", .15f);
        var model = GetModelTransform();
        if (model)
        {
            pose = TalkPose.Get(model);
            pose.on = true;
        }
        if (NarutoSfx.TalkFlute.Length > 0) Util.PlaySound(NarutoSfx.TalkFlute[0], gameObject);
        // This buff is removed in OnExit, so the add and remove stay paired on the server.
        if (NetworkServer.active) characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
        StartAimMode(.2f);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (NetworkServer.active && fixedAge >= nextHold)
        {
            nextHold = fixedAge + .4f;
            Hold();
        }
        if (!isAuthority) return;

        // Movement and velocity are zeroed on every authority step, so the body stays put for the
        // whole talk.
        if (characterMotor)
        {
            characterMotor.moveDirection = Vector3.zero;
            characterMotor.velocity = Vector3.zero;
        }
        if (characterDirection) characterDirection.moveVector = Vector3.zero;

        var speak = fixedAge >= minimumAge && inputBank && (inputBank.jump.justPressed || inputBank.skill3.justPressed);
        // A move input magnitude of 0.2 (squared 0.04) acts as a dead zone.
        var cancel = fixedAge >= .5f && inputBank && (inputBank.moveVector.sqrMagnitude > .04f
            || inputBank.skill1.down || inputBank.skill2.down || inputBank.skill4.down);
        if (speak || cancel || fixedAge >= duration) outer.SetNextStateToMain();
    }

    public override void Update()
    {
        base.Update();
        // Driven by age in Update on every copy, so each client draws its own bubbles.
        if (age < nextScan) return;
        nextScan = age + bubbleScan;
        ListenBubble.Show(characterBody.corePosition, 60f);
    }

    private void Hold()
    {
        var team = GetTeam();
        // This is 50 m squared.
        var rangeSqr = 2500f;
        // For example, at fixedAge 2.8 the remainder of 0.2 s is raised to 0.5 s. Each Hold
        // refreshes the stun and buff to last until the talk's end.
        var remaining = Mathf.Max(.5f, duration - fixedAge);
        foreach (var body in CharacterBody.readOnlyInstancesList)
        {
            if (!body || !body.healthComponent || !body.healthComponent.alive) continue;
            // Bosses, champions and player-controlled bodies are never held.
            if (body.isBoss || body.isChampion || body.isPlayerControlled) continue;
            if (!body.teamComponent || !FriendlyFireManager.ShouldDirectHitProceed(body.healthComponent, team)) continue;
            if (body.teamComponent.teamIndex == team) continue;
            if ((body.corePosition - characterBody.corePosition).sqrMagnitude > rangeSqr) continue;
            // Only bodies whose SetStateOnHurt allows stunning are affected.
            if (body.GetComponent<SetStateOnHurt>() is not { canBeStunned: true } stun) continue;
            stun.SetStun(remaining);
            body.AddTimedBuff(ShippudenBuffs.listeningBuff, remaining);
        }
    }

    public override void OnExit()
    {
        if (isAuthority && characterMotor) characterMotor.moveDirection = Vector3.zero;
        if (NetworkServer.active) characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
        if (pose) pose.on = false;
        PlayCrossfade("FullBody, Override", "BufferEmpty", .25f);
        base.OnExit();
    }

    /// <summary>
    /// For the first 0.5 s, only Skill priority or higher can interrupt; after that, anything can.
    /// </summary>
    public override InterruptPriority GetMinimumInterruptPriority()
        => fixedAge >= .5f ? InterruptPriority.Any : InterruptPriority.Skill;
}
