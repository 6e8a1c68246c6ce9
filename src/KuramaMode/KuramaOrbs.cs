/*
 * keeps a server-side stock of orbs on a body, stored as the stack count of orbsBuff, which
 * ServerEquip fills to orbsMax with an expiry and a first volley time. FixedUpdate lands due orbs
 * as blast attacks, drops the whole stock on expiry, death or leaving the transformation, and
 * otherwise fires volleys: targets come from Targets(), each target has its own cooldown, and each
 * orb thrown takes the slot SlotOf(held - 1), queues a Pending landing and spawns the orb flight
 * effect. Update draws one orb object per stack at its slot, and hits from landed orbs add to
 * Learned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;

public class KuramaOrbs : MonoBehaviour
{
    // where an orb sits while it waits, relative to the feet and turned with the body:
    // five places spread out behind it
    static readonly Vector3[] slots =
    {
        new(-0.85f, 0.9f, -0.2f), new(-0.62f, 1.4f, -0.42f), new(0f, 1.15f, -0.6f),
        new(0.62f, 1.4f, -0.42f), new(0.85f, 0.9f, -0.2f)
    };

    // centre, inner pair, then outer pair: the last one filled is the first one thrown
    static readonly int[] fillOrder = { 2, 1, 3, 0, 4 };

    /// <summary>
    /// also used by the flight effect so the thrown orb matches the waiting one.
    /// </summary>
    public const float drawnScale = 0.8f;

    private CharacterBody body;
    private float expires, nextVolley;
    private const float bob = 0.05f;
    /// <summary>
    /// per target health, the earliest fixed time it may be sent another orb.
    /// </summary>
    private readonly Dictionary<HealthComponent, float> nextFor = new();
    /// <summary>
    /// orbs in flight whose damage is applied later, when the flight effect should be arriving.
    /// </summary>
    private readonly List<Pending> pending = new();
    /// <summary>
    /// the orb objects shown in the slots, index i sitting at SlotOf(i).
    /// </summary>
    private readonly List<GameObject> drawn = new();

    private struct Pending
    {
        public HurtBox target;
        /// <summary>
        /// position at launch, used as the blast point if the target is gone when the orb lands.
        /// </summary>
        public Vector3 lastSeen;
        public float at;
    }

    private void Awake()
    {
        body = GetComponent<CharacterBody>();
    }

    public static void ServerEquip(CharacterBody body)
    {
        if (!NetworkServer.active || !body || !KuramaContent.orbsBuff) return;

        var held = body.GetComponent<KuramaOrbs>();
        if (!held) held = body.gameObject.AddComponent<KuramaOrbs>();
        // equipping again refreshes the expiry and volley timer and refills the stock to orbsMax.
        held.expires = Time.fixedTime + KuramaStaticValues.orbsDuration;
        held.nextVolley = Time.fixedTime + KuramaStaticValues.orbsFirstDelay;
        body.SetBuffCount(KuramaContent.orbsBuff.buffIndex, KuramaStaticValues.orbsMax);
    }

    // which of the five places the n-th orb goes: centre first, then out to the wings
    public static int SlotOf(int i)
    {
        // indices past the end share the last slot and negatives share the first; with five held,
        // SlotOf(5 - 1) gives slot 4, the outer one filled last.
        return fillOrder[Mathf.Clamp(i, 0, fillOrder.Length - 1)];
    }

    // where a slot actually is in the world, facing the way the attacker faces
    public static Vector3 SlotPoint(CharacterBody body, int slot)
    {
        var facing = body.characterDirection ? body.characterDirection.forward : body.transform.forward;
        facing.y = 0;
        // flattened to the ground plane; when facing is almost straight up or down, world forward
        // is used instead.
        facing = facing.sqrMagnitude > 0.001f ? facing.normalized : Vector3.forward;
        var point = slots[Mathf.Clamp(slot, 0, slots.Length - 1)];
        // each slot bobs 0.05 up and down, phase shifted by 1.3 radians per slot so they move out
        // of step.
        point.y += bob * Mathf.Sin(Time.time * 3.2f + slot * 1.3f);
        // the look rotation turns slot x to the body's right and z to its forward, so negative z
        // places the orbs behind.
        return body.footPosition + Quaternion.LookRotation(facing) * point;
    }

    // drops whatever orbs are still held
    public static void ServerClear(CharacterBody body)
    {
        if (!NetworkServer.active || !body || !KuramaContent.orbsBuff) return;
        // the buff is only rewritten when some orbs are still held.
        if (body.GetBuffCount(KuramaContent.orbsBuff) > 0)
            body.SetBuffCount(KuramaContent.orbsBuff.buffIndex, 0);
    }

    private void FixedUpdate()
    {
        if (!NetworkServer.active || !body || !KuramaContent.orbsBuff) return;
        var now = Time.fixedTime;

        // orbs that have reached their mark land now, on whoever it was following
        for (var i = pending.Count - 1; i >= 0; i--)
            if (now >= pending[i].at)
            {
                Land(pending[i]);
                pending.RemoveAt(i);
            }

        var held = body.GetBuffCount(KuramaContent.orbsBuff);
        if (held <= 0) return;

        var valid = body.healthComponent && body.healthComponent.alive;
        if (now >= expires || !valid || !KuramaContent.IsTransformed(body))
        {
            // the whole stock is dropped at once; orbs already in flight still land.
            body.SetBuffCount(KuramaContent.orbsBuff.buffIndex, 0);
            return;
        }
        if (now < nextVolley) return;

        var targets = Targets();
        if (targets.Count == 0)
        {
            // nothing within reach this moment - try again soon, keep what is held
            nextVolley = now + 0.1f;
            return;
        }

        // every attack speed point makes them come quicker, not bigger
        var speed = Mathf.Max(0.1f, body.attackSpeed);
        // with an interval of 1 s and attack speed 2, volleys come every 0.5 s; the 0.1 floor caps
        // the wait at ten times the interval.
        nextVolley = now + KuramaStaticValues.orbsInterval / speed;

        foreach (var hurtBox in targets)
        {
            // at most one orb per target per volley, and never more than are held.
            if (held <= 0) break;

            var target = hurtBox.healthComponent;
            // a target still on cooldown is skipped without using an orb.
            if (nextFor.TryGetValue(target, out var readyAt) && now < readyAt) continue;
            nextFor[target] = now + KuramaStaticValues.orbsPerEnemyInterval / speed;

            var slot = SlotOf(held - 1);
            held--;

            pending.Add(new Pending
            {
                target = hurtBox,
                lastSeen = hurtBox.transform.position,
                at = now + KuramaStaticValues.orbReachTime + KuramaStaticValues.orbFlightTime
            });

            var launch = new EffectData
            {
                origin = SlotPoint(body, slot),
                start = hurtBox.transform.position,
                // rides along for free - how long the flight takes and which orb it is leaving
                genericFloat = KuramaStaticValues.orbFlightTime,
                genericUInt = (uint)slot
            };
            // the flight effect resolves this object as the thrower, which gives it the arm root
            // and the slot's live position.
            launch.SetNetworkedObjectReference(gameObject);
            EffectManager.SpawnEffect(KuramaContent.orbFlightEffect, launch, true);
        }

        // the remaining count is written back once, after the whole volley.
        body.SetBuffCount(KuramaContent.orbsBuff.buffIndex, held);
    }

    private List<HurtBox> Targets()
    {
        var team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
        var search = new BullseyeSearch
        {
            teamMaskFilter = TeamMask.GetEnemyTeams(team),
            filterByLoS = true,
            searchOrigin = body.corePosition,
            searchDirection = Vector3.forward,
            sortMode = BullseyeSearch.SortMode.Distance,
            maxDistanceFilter = KuramaStaticValues.orbsRange,
            maxAngleFilter = 180f
        };
        search.RefreshCandidates();
        // keeps the attacker's own hurt boxes out of the results.
        search.FilterOutGameObject(gameObject);

        var found = search.GetResults()
            .Where(hurtBox => hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.alive)
            .ToList();

        // out of those, the one the player is aiming at goes first
        var aim = body.inputBank ? body.inputBank.aimDirection : body.transform.forward;
        var origin = body.inputBank ? body.inputBank.aimOrigin : body.corePosition;
        HurtBox best = null;
        // only a target within 15 degrees of the aim can be moved first; the smallest angle wins,
        // and otherwise the distance order stands.
        var bestAngle = 15f;
        foreach (var hurtBox in found)
        {
            var angle = Vector3.Angle(aim, hurtBox.transform.position - origin);
            if (angle < bestAngle)
            {
                bestAngle = angle;
                best = hurtBox;
            }
        }
        if (best)
        {
            found.Remove(best);
            found.Insert(0, best);
        }
        return found;
    }

    private void Land(Pending orb)
    {
        // a target that died or vanished in flight is hit where it stood at launch.
        var at = orb.target && orb.target.healthComponent && orb.target.healthComponent.alive
            ? orb.target.transform.position
            : orb.lastSeen;

        var blast = new BlastAttack
        {
            attacker = gameObject,
            inflictor = gameObject,
            teamIndex = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None,
            attackerFiltering = AttackerFiltering.NeverHitSelf,
            position = at,
            radius = KuramaStaticValues.orbRadius,
            falloffModel = BlastAttack.FalloffModel.None,
            baseDamage = KuramaStaticValues.orbDamageCoefficient * body.damage,
            baseForce = 300f,
            crit = Util.CheckRoll(body.crit, body.master),
            damageType = DamageTypeCombo.GenericSecondary,
            procCoefficient = KuramaStaticValues.orbProcCoefficient
        }.Fire();

        EffectManager.SpawnEffect(
            ShippudenAssets.rasenganBlastEffect,
            new EffectData { origin = at, scale = KuramaStaticValues.orbRadius },
            true);
        EffectManager.SimpleSoundEffect(ShippudenAssets.rasenganBlastSoundEvent.index, at, true);

        // a connecting orb counts towards what has been learned
        if (blast.hitCount > 0)
            Learned.Add(body, KuramaStaticValues.orbLearned);
    }

    // the point an arm reaches out from: the model's chest, or the body itself without one
    public static Transform ArmRoot(CharacterBody body)
    {
        var model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
        var locator = model ? model.GetComponent<ChildLocator>() : null;
        var chest = locator ? locator.FindChild("Chest") : null;
        // null only when there is no body at all.
        return chest ? chest : (body ? body.transform : null);
    }

    private void Update()
    {
        if (!body || !KuramaContent.orbsBuff || !ShippudenAssets.rasenganOrbPrefab) return;

        // dead keeps theirs until the buff is cleared, so this shows nothing in between
        var count = body.healthComponent && body.healthComponent.alive ? body.GetBuffCount(KuramaContent.orbsBuff) : 0;

        // grows or shrinks the drawn set to match the stock; removing from the end matches the
        // thrower using slot SlotOf(held - 1).
        while (drawn.Count < count)
        {
            var orb = Instantiate(ShippudenAssets.rasenganOrbPrefab);
            orb.transform.localScale = ShippudenAssets.rasenganOrbPrefab.transform.localScale * drawnScale;
            drawn.Add(orb);
        }

        while (drawn.Count > count)
        {
            Destroy(drawn[drawn.Count - 1]);
            drawn.RemoveAt(drawn.Count - 1);
        }

        for (var i = 0; i < drawn.Count; i++)
            drawn[i].transform.position = SlotPoint(body, SlotOf(i));
    }

    private void OnDisable()
    {
        // the drawn orbs are separate objects and would stay behind otherwise.
        foreach (var orb in drawn)
            if (orb) Destroy(orb);
        drawn.Clear();
    }
}
