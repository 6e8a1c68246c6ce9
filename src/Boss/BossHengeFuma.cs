/*
 * Runs a boss dash in which he hides his skin parts behind a large spinning shuriken, slides along
 * a flat line toward his target and strikes bodies around him, then reappears with a puff. OnEnter
 * fixes the heading and the run length, hides the parts and spawns the shuriken. Update keeps the
 * shuriken on his core and grows it. FixedUpdate moves through three phases: a warning hold, the
 * flight, and a rest after landing, chosen by the flying and landed flags and timed from flyAt and
 * landedAt. OnExit calls Show as well, so an interrupted dash still restores him.
 */
using System.Collections.Generic;
using EntityStates;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss;

public class BossHengeFuma : BossState
{
    /// <summary>
    /// direction is the flat unit heading, and start is the foot position that distances are
    /// measured from.
    /// </summary>
    private UnityEngine.Vector3 direction, start;
    /// <summary>
    /// Length of the slide in metres, from BossStrike.Reach.
    /// </summary>
    private float run;
    private bool flying, landed;
    private float flyAt, landedAt;
    private GameObject shuriken;
    private Transform spin;
    /// <summary>
    /// Only the parts this state switched off, so Show re-enables just those.
    /// </summary>
    private readonly List<GameObject> hidden = new List<GameObject>();
    /// <summary>
    /// The same set is passed to every BossStrike.Hit call of one dash, so it carries over between
    /// ticks.
    /// </summary>
    private readonly HashSet<HealthComponent> cut = new HashSet<HealthComponent>();

    private const string flightLoop = "Play_huntress_m2_flight_loop";
    private const string flightLoopStop = "Stop_huntress_m2_flight_loop";
    private const float growTime = 0.12f;

    public override void OnEnter()
    {
        base.OnEnter();
        var body = TargetBody;
        Vector3 target = body ? body.footPosition : characterBody.footPosition + Forward * 25f;
        direction = BossStrike.Flat(target - characterBody.footPosition);
        // The length is taken before normalizing and aims hengeFumaPast metres beyond the target.
        float intended = direction.magnitude + NarutoBossValues.hengeFumaPast;
        // If the target is within about 0.1 m horizontally (squared length 0.01), he falls back to
        // Forward rather than normalizing a near-zero vector.
        direction = direction.sqrMagnitude > 0.01f ? direction.normalized : Forward;
        Face(characterBody.footPosition + direction);

        start = characterBody.footPosition;
        // For example, a target 10 m away asks for 10 + hengeFumaPast metres, capped at
        // hengeFumaMaxRun.
        run = BossStrike.Reach(start, direction, Mathf.Min(intended, NarutoBossValues.hengeFumaMaxRun));
        Puff();
        Util.PlaySound(ShippudenSounds.fumaThrow, gameObject);
        Say(NarutoVoiceLines.Fuma);

        var locator = GetModelChildLocator();
        // Parts that are already inactive are left alone, so they stay hidden after Show.
        foreach (var part in ShippudenSkins.all)
        {
            var child = locator ? locator.FindChild(part) : null;
            if (child && child.gameObject.activeSelf)
            {
                child.gameObject.SetActive(false);
                hidden.Add(child.gameObject);
            }
        }
        if (ShippudenAssets.fumaShurikenPrefab)
        {
            shuriken = Object.Instantiate(ShippudenAssets.fumaShurikenPrefab, characterBody.corePosition, Quaternion.identity);
            spin = shuriken.transform.Find("Spin");
            shuriken.transform.localScale = Vector3.one * 0.3f;
        }
    }

    private void Puff()
    {
        if (ShippudenAssets.clonePuffEffect)
            EffectManager.SpawnEffect(ShippudenAssets.clonePuffEffect,
                new EffectData { origin = characterBody.corePosition, scale = 3f, genericBool = true }, false);
    }

    public override void Update()
    {
        base.Update();
        if (!shuriken) return;
        Vector3 side = Vector3.Cross(Vector3.up, direction);
        // Gives an up vector perpendicular to the heading. For a flat heading such as +z, side is
        // +x and up comes out as world up.
        Vector3 up = Vector3.Cross(direction, side.normalized);
        shuriken.transform.SetPositionAndRotation(characterBody.corePosition,
            Quaternion.LookRotation(direction, up) * Quaternion.Euler(-12f, 0f, 0f));
        // The scale grows from 4 × 0.3 = 1.2 to 4 over growTime. At an age of 0.06 s it is 4 ×
        // 0.65 = 2.6.
        shuriken.transform.localScale = Vector3.one * 4f * Mathf.Lerp(0.3f, 1f, Mathf.Clamp01(age / growTime));
        if (spin) spin.Rotate(0f, 900f * Time.deltaTime, 0f, Space.Self);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (landed)
        {
            Hold();
            if (isAuthority && fixedAge - landedAt >= NarutoBossValues.hengeFumaRest) outer.SetNextStateToMain();
            return;
        }
        if (!flying)
        {
            Hold();
            if (fixedAge >= NarutoBossValues.hengeFumaWarning)
            {
                flying = true;
                flyAt = fixedAge;
                Util.PlaySound(flightLoop, gameObject);
                // The invincibility buff is added only on the server, at the start of the flight.
                // Show removes it.
                if (NetworkServer.active) characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
            }
            return;
        }
        // Distance grows linearly from flyAt and is clamped to run below, so he never passes the
        // end point.
        float dist = (fixedAge - flyAt) * NarutoBossValues.hengeFumaSpeed;
        PlaceFeet(BossVfx.Ground(start + direction * Mathf.Min(dist, run), 3f, 6f));
        if (NetworkServer.active)
        {
            var at = characterBody.corePosition;
            var aside = Vector3.Cross(Vector3.up, direction);
            // Each body caught in the strip is pushed toward whichever side of his line it stands
            // on, with 1400 force sideways and 400 up.
            BossStrike.Hit(characterBody,
                body => BossStrike.InStrip(at - direction * 2f, direction, 4f, 3.5f, body, 8f), NarutoBossValues.hengeFumaDamage,
                body => ((Vector3.Dot(body.corePosition - at, aside) > 0f ? aside : -aside) * 1400f) + Vector3.up * 400f,
                DamageTypeCombo.GenericUtility, 1f, cut, ShippudenAssets.hitSparkEffect);
        }
        // Out runs once, because the landed check at the top of FixedUpdate returns before this
        // point.
        if (dist >= run) Out();
    }

    private void Out()
    {
        landed = true;
        landedAt = fixedAge;
        Show();
        Puff();
        Play("HengeOut", 0.5f, 0.02f, "BufferEmpty");
        Util.PlaySound(flightLoopStop, gameObject);
    }

    private void Show()
    {
        foreach (var part in hidden) if (part) part.SetActive(true);
        // Clearing the list and checking HasBuff make the second Show call, from OnExit after Out,
        // do nothing more.
        hidden.Clear();
        if (shuriken) Destroy(shuriken);
        if (NetworkServer.active && characterBody.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
            characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
    }

    public override void OnExit()
    {
        Show();
        // Out already stops the loop on landing, so it is stopped here only when the state ends
        // mid-flight.
        if (flying && !landed) Util.PlaySound(flightLoopStop, gameObject);
        Release(0.2f);
        base.OnExit();
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
}
