/*
 * Two server-side damage hooks on the boss body. NarutoBossArmyGuard works during the first bar:
 * it moves armyShare of each incoming hit onto the nearest army clone and shows the army's
 * remaining health as an orange meter. When the last clone falls, it queues BossExhausted, and
 * while the down buff is on it multiplies his damage by 1.5 instead. NarutoBossSeal works in the
 * Four-Tails phase: during the rearing states it enables the chest hurtbox and places it and its
 * glyph each frame. Hits on that hurtbox take 1.5x damage and fill a tally, and a full tally
 * forces BossSealed. Both meters go through rival.SetGuard, which gets -1 from their hide paths.
 */
using System.Collections.Generic;
using KizunaMod;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss;

/// <summary>While the army stands, half of every hit lands on the nearest clone
/// instead of him; once it's gone he's spent, and while down he takes 1.5x.</summary>
public class NarutoBossArmyGuard : MonoBehaviour, IOnIncomingDamageServerReceiver
{
    private CharacterBody body;
    private KizunaRivalBoss rival;
    private EntityStateMachine machine;
    /// <summary>
    /// lastMote starts at -10 so that the first share effect plays at once. armyFull is the largest
    /// full health seen for the current army.
    /// </summary>
    private float lastMote = -10f, armyFull;
    /// <summary>
    /// lastCount is the clone count from the previous tick, used to catch the drop to zero.
    /// spentDue means the army has fallen and BossExhausted is still waiting for its chance.
    /// </summary>
    private int lastCount;
    private bool shown, spentDue;

    private void Awake()
    {
        body = GetComponent<CharacterBody>();
        rival = GetComponent<KizunaRivalBoss>();
    }

    private bool FirstBar => rival && rival.phase == 1 && !rival.changing && body && body.healthComponent && body.healthComponent.alive;

    private void FixedUpdate()
    {
        if (!NetworkServer.active || !body || !rival) return;
        if (!machine) machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
        // Outside the first bar all tracking resets, so a later army starts fresh.
        if (!FirstBar) { spentDue = false; lastCount = 0; armyFull = 0f; Hide(); return; }
        var clones = NarutoBossClones.Of(body, BossCloneRole.Role.Army);
        float hp = 0f, full = 0f;
        foreach (var clone in clones) { hp += clone.healthComponent.combinedHealth; full += clone.healthComponent.fullCombinedHealth; }
        // Keeping the maximum means a dying clone lowers the fraction, not the denominator. For
        // example, three clones of 100 full health give 300; after one dies with the other two at
        // 50 each, the meter reads 100/300 = 0.33.
        armyFull = clones.Count > 0 ? Mathf.Max(armyFull, full) : 0f;
        // Only a drop from some clones to none marks him spent. A new army clears the mark.
        if (lastCount > 0 && clones.Count == 0) spentDue = true;
        else if (clones.Count > 0) spentDue = false;
        lastCount = clones.Count;
        if (clones.Count > 0) { rival.SetGuard(hp / Mathf.Max(1f, armyFull), NarutoBossKcm.orange); shown = true; }
        else Hide();
        // He waits for the main state with nothing pending and the down buff off, so the collapse
        // doesn't cut into another move. The mark persists across ticks until then.
        if (spentDue && machine && machine.IsInMainState() && !machine.HasPendingState() && !NarutoBossMechanics.Down(body))
        {
            spentDue = false;
            machine.SetNextState(new BossExhausted());
            Log.Info("the Naruto rival's army is gone: he's spent");
        }
    }

    private void Hide()
    {
        if (!shown) return;
        shown = false;
        rival.SetGuard(-1f, NarutoBossKcm.orange);
    }

    public void OnIncomingDamageServer(DamageInfo info)
    {
        if (info == null || info.rejected || !body || !rival || rival.changing) return;
        // While he is down no damage is shifted; the 1.5x applies instead.
        if (NarutoBossMechanics.Down(body)) { info.damage *= 1.5f; return; }
        if (!FirstBar || info.damage <= 0f) return;
        var target = Nearest();
        if (!target) return;
        // For example, with a share of 0.5, a 100 damage hit leaves 50 on him and sends 50 to the
        // clone.
        float shifted = info.damage * NarutoBossValues.armyShare;
        info.damage -= shifted;
        // The redirected blow keeps the attacker and crit but has no force or proc coefficient and
        // bypasses armor and one-shot protection.
        target.healthComponent.TakeDamage(new DamageInfo
        {
            attacker = info.attacker, inflictor = info.inflictor ? info.inflictor : info.attacker,
            damage = shifted, crit = info.crit, position = target.corePosition, force = Vector3.zero,
            procCoefficient = 0f, damageType = DamageType.BypassArmor | DamageType.BypassOneShotProtection,
            damageColorIndex = DamageColorIndex.Item,
        });
        // The return effect plays at most once every shareFx seconds.
        if (Time.fixedTime - lastMote >= NarutoBossValues.shareFx)
        {
            lastMote = Time.fixedTime;
            BossVfx.Return(body.corePosition, target.gameObject, 0.35f);
        }
    }

    /// <summary>
    /// Picks the clone at the smallest squared distance, or null when there are none.
    /// </summary>
    private CharacterBody Nearest()
    {
        CharacterBody best = null;
        float bestDist = float.PositiveInfinity;
        foreach (var clone in NarutoBossClones.Of(body, BossCloneRole.Role.Army))
        {
            float dist = (clone.corePosition - body.corePosition).sqrMagnitude;
            if (dist < bestDist) { bestDist = dist; best = clone; }
        }
        return best;
    }
}

/// <summary>
/// The Four-Tails' seal: while the beast rears (roar, slam or a tailed-beast cast) a
/// glowing point shows on its chest, and hits on that point alone land 1.5x and fill
/// a meter. Once 6% of his bar has been dealt there, the seal holds him down.
/// </summary>
public class NarutoBossSeal : MonoBehaviour, IOnIncomingDamageServerReceiver
{
    private CharacterBody body;
    private KizunaRivalBoss rival;
    private EntityStateMachine machine;
    private Transform model, chest;
    private HurtBox seal;
    private Collider sealCollider;
    private GameObject glyph;
    private Vector3 glyphScale = Vector3.one;
    /// <summary>
    /// tally is the seal damage gathered toward Threshold. lastLog throttles logging, and
    /// flareUntil is the Time.time at which the flare ends.
    /// </summary>
    private float tally, lastLog = -10f, flareUntil = -1f;
    /// <summary>
    /// bared mirrors the enabled state of the hurtbox and collider, so they toggle only on a
    /// change.
    /// </summary>
    private bool bared, shown;

    private void Start()
    {
        body = GetComponent<CharacterBody>();
        rival = GetComponent<KizunaRivalBoss>();
        machine = EntityStateMachine.FindByCustomName(gameObject, "Body");
        model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
        var locator = model ? model.GetComponent<ChildLocator>() : null;
        chest = locator ? locator.FindChild("Chest") : null;
        // The seal's own point, registered to the model (see AddSealHurtBox).
        var sealObject = model ? model.Find(NarutoBossMechanics.sealName) : null;
        seal = sealObject ? sealObject.GetComponent<HurtBox>() : null;
        sealCollider = sealObject ? sealObject.GetComponent<Collider>() : null;
        // The glyph is parented to the seal's transform, so it follows the point that LateUpdate
        // moves.
        if (seal) glyph = Glyph(seal.transform);
    }

    private bool FourTails => body && NarutoBoss.IsFourTails(body) && NarutoBossKcm.Stage(body) == 0 && rival && rival.phase >= 2 && !rival.changing;

    private bool Rearing()
    {
        // Returns false while he is down, so the seal can't be filled again during BossSealed.
        if (!FourTails || NarutoBossMechanics.Down(body) || !machine) return false;
        var state = machine.state;
        return state is BossRoar || state is BossFoxRoar || state is BossSlam || state is BossBijuuCharge || state is BossBijuuFire;
    }

    private void Update()
    {
        // Update has no server check, so every instance enables or disables the hurtbox from its
        // own state machine.
        bool on = Rearing();
        if (on != bared)
        {
            bared = on;
            if (seal) seal.enabled = on;
            if (sealCollider) sealCollider.enabled = on;
        }
        // The glyph stays visible through a flare even after the seal closes.
        if (glyph) glyph.SetActive(on || Time.time < flareUntil);
    }

    private void LateUpdate()
    {
        if (!seal || !chest || !model) return;
        var forward = model.forward;
        forward.y = 0f;
        // This is the model's flattened forward, or world forward if it points nearly straight up
        // or down.
        forward = forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
        // Out past the chest.
        seal.transform.position = chest.position + forward * NarutoBossValues.sealAhead + Vector3.up * NarutoBossValues.sealUp;
        if (!glyph || !glyph.activeSelf) return;
        glyph.transform.rotation = Quaternion.LookRotation(forward) * Quaternion.Euler(90f, 0f, 0f);
        // The glyph pulses by ±8% at 9 radians per second.
        float pulse = 1f + 0.08f * Mathf.Sin(Time.time * 9f);
        // The flare factor rises from 1 to 3 over 0.6 s: it is 1 when Flare is called, 2 halfway
        // through, and about 3 at the end, then drops back to 1.
        float flare = Time.time < flareUntil ? 1f + 2f * (1f - (flareUntil - Time.time) / 0.6f) : 1f;
        glyph.transform.localScale = glyphScale * pulse * flare;
    }

    /// <summary>
    /// For example, 10000 full health with a share of 0.06 gives 600. The fallback without a health
    /// component is 1000, and the result is never below 1.
    /// </summary>
    private float Threshold => Mathf.Max(1f, (body && body.healthComponent ? body.healthComponent.fullHealth : 1000f) * NarutoBossValues.sealShare);

    private void FixedUpdate()
    {
        if (!NetworkServer.active || !body || !rival) return;
        if (!FourTails)
        {
            tally = 0f;
            if (shown) { shown = false; rival.SetGuard(-1f, NarutoBossKcm.gold); }
            return;
        }
        // The meter reads full while he is down.
        rival.SetGuard(NarutoBossMechanics.Down(body) ? 1f : Mathf.Clamp01(tally / Threshold), NarutoBossKcm.gold);
        shown = true;
    }

    public void OnIncomingDamageServer(DamageInfo info)
    {
        // Only hits on the seal hurtbox itself count, and only while he rears.
        if (info == null || info.rejected || !seal || info.inflictedHurtbox != seal || !Rearing()) return;
        info.damage *= 1.5f;
        info.damageColorIndex = DamageColorIndex.DeathMark;
        // The meter is filled with the already multiplied damage.
        Fill(info.damage);
        if (Time.time - lastLog >= 0.5f)
        {
            lastLog = Time.time;
            Log.Info($"the Naruto rival's seal struck: {tally / Threshold:0.00} full");
        }
    }

    private void Fill(float damage)
    {
        tally += damage;
        // When the threshold is reached, the tally resets and BossSealed is forced at Death
        // priority.
        if (tally < Threshold) return;
        tally = 0f;
        if (machine) machine.SetInterruptState(new BossSealed(), EntityStates.InterruptPriority.Death);
        Log.Info("the Naruto rival's Four-Tails: the seal holds it down");
    }

    /// <summary>Dev blow on the seal from the first player: a share of his bar (0.03 by
    /// default), bared or not; a share of zero or less only reports the seal.</summary>
    internal void LabStrike(float share)
    {
        if (!NetworkServer.active || !body || !body.healthComponent || !FourTails)
        { Debug.Log("[NarutoShippuden] nsboss_seal: no Four-Tails now"); return; }
        if (share <= 0f)
        { var at = seal ? seal.transform.position : Vector3.zero; Debug.Log($"[NarutoShippuden] the seal at {at.x:0.0} {at.y:0.0} {at.z:0.0}, bared {bared}, {tally / Threshold:0.00} full"); return; }
        float damage = body.healthComponent.fullHealth * share;
        // The attacker is the first player's body, or null if there is none.
        var master = PlayerCharacterMasterController.instances.Count > 0 ? PlayerCharacterMasterController.instances[0].master : null;
        var inflictor = master && master.GetBody() ? master.GetBody().gameObject : null;
        body.healthComponent.TakeDamage(new DamageInfo
        {
            attacker = inflictor, inflictor = inflictor,
            damage = damage, position = seal ? seal.transform.position : body.corePosition,
            procCoefficient = 0f, damageType = DamageType.BypassArmor | DamageType.BypassOneShotProtection,
            damageColorIndex = DamageColorIndex.DeathMark,
        });
        // Fill is called directly because the DamageInfo above names no hurtbox, so the hook won't
        // count it.
        Fill(damage);
        Debug.Log("[NarutoShippuden] the seal: " + (tally / Threshold).ToString("0.00") + " full");
    }

    /// <summary>Brightens the glyph for a moment on a struck blow.</summary>
    public static void Flare(GameObject bodyObject)
    {
        var seal = bodyObject ? bodyObject.GetComponent<NarutoBossSeal>() : null;
        if (seal) seal.flareUntil = Time.time + 0.6f;
    }

    /// <summary>The glowing point: an outer ring, an inner ring, a glow disc and eight
    /// marks around it.</summary>
    private GameObject Glyph(Transform parent)
    {
        // Without a material no glyph is built, and Update and LateUpdate skip it.
        var material = BossVfx.Chakra(new Color(1.7f, 1.3f, 0.45f), 0.95f, true, 0.25f, 0.3f);
        if (!material) return null;
        var obj = new GameObject("NarutoBossSealGlyph");
        obj.transform.SetParent(parent, false);
        // This cancels the parent's world scale, so the glyph's sizes are in metres.
        glyphScale = Vector3.one / Mathf.Max(0.0001f, Mathf.Abs(parent.lossyScale.x));
        obj.transform.localScale = glyphScale;
        var gold = new Color(1f, 1f, 1f, 0.95f);
        BossVfx.MeshObject("Ring", obj.transform, BossVfx.Annulus(1.55f, 1.8f, 64, gold, gold), material);
        BossVfx.MeshObject("Inner", obj.transform, BossVfx.Annulus(0.55f, 0.7f, 48, gold, gold), material);
        BossVfx.MeshObject("Glow", obj.transform, BossVfx.Annulus(0f, 1.55f, 48, new Color(1f, 1f, 1f, 0.35f),
            new Color(1f, 1f, 1f, 0.08f)), material);
        // The eight marks sit at 45° steps, each a quad from radius 0.85 to 1.4 and 0.16 wide.
        for (int i = 0; i < 8; i++)
        {
            float angle = i * Mathf.PI / 4f;
            var direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            var side = new Vector2(-direction.y, direction.x);
            var a = direction * 0.85f;
            var b = direction * 1.4f;
            var quad = new List<Vector2> { a - side * 0.08f, b - side * 0.08f, b + side * 0.08f, a + side * 0.08f };
            BossVfx.MeshObject("Mark", obj.transform, BossVfx.Flat(quad, direction * 1.12f, 0.03f, gold, gold), material);
        }
        obj.SetActive(false);
        return obj;
    }
}
