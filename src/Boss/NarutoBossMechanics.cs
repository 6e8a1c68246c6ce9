using System.Collections.Generic;
using KizunaMod;
using Rewired;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss;

public static class NarutoBossMechanics
{
    /// <summary>
    /// Hidden marker for "down": his states set it on the server only, and the army guard and seal
    /// read it.
    /// </summary>
    public static BuffDef downBuff;
    internal const string sealName = "NarutoBossSealHurtBox";

    public static void Init()
    {
        downBuff = Modules.Content.CreateAndAddBuff("NarutoShippudenBossDown", null, new Color(1f, 0.6f, 0.2f), false, false);
        downBuff.isHidden = true;
    }

    public static void Setup(GameObject bodyPrefab)
    {
        AddSealHurtBox(bodyPrefab);
        bodyPrefab.AddComponent<NarutoBossArmyGuard>();
        bodyPrefab.AddComponent<NarutoBossSeal>();
    }

    /// <summary>The seal point on his chest: its own hurtbox, registered in the model's
    /// HurtBoxGroup and found again by its name.</summary>
    private static void AddSealHurtBox(GameObject bodyPrefab)
    {
        var locator = bodyPrefab.GetComponent<ModelLocator>();
        var model = locator ? locator.modelTransform : null;
        var group = model ? model.GetComponent<HurtBoxGroup>() : null;
        var health = bodyPrefab.GetComponent<HealthComponent>();
        if (!model || !group || !health) { Log.Error("the Naruto rival: no hurtbox group on his model, the Four-Tails' seal can't be struck"); return; }
        // The sphere's world radius is 2m whatever the scale around it, or the point
        // would shrink away under a squashed or grown chest.
        var obj = new GameObject(sealName);
        obj.transform.SetParent(model, false);
        obj.layer = LayerIndex.entityPrecise.intVal;
        var collider = obj.AddComponent<SphereCollider>();
        collider.radius = NarutoBossValues.sealRadius / Mathf.Max(0.0001f, Mathf.Abs(model.lossyScale.x));
        // The collider starts off; NarutoBossSeal turns it on only while the beast rears.
        collider.enabled = false;
        var box = obj.AddComponent<HurtBox>();
        box.healthComponent = health;
        box.hurtBoxGroup = group;
        box.isBullseye = false;
        box.isSniperTarget = true;
        box.damageModifier = HurtBox.DamageModifier.Normal;
        // The hurtbox also starts disabled, for the same reason as the collider.
        box.enabled = false;
        // A null hurtbox array counts as empty. After the seal is appended, every indexInGroup is
        // renumbered to match its slot.
        var list = new List<HurtBox>(group.hurtBoxes ?? new HurtBox[0]) { box };
        for (var i = 0; i < list.Count; i++) list[i].indexInGroup = (short)i;
        group.hurtBoxes = list.ToArray();
    }

    public static bool Down(CharacterBody body) => body && downBuff && body.HasBuff(downBuff);

    public static void SetDown(CharacterBody body, bool on)
    {
        // Runs on the server only, and does nothing if the buff was never created.
        if (!NetworkServer.active || !body || !downBuff) return;
        if (on && !body.HasBuff(downBuff)) body.AddBuff(downBuff);
        else if (!on && body.HasBuff(downBuff)) body.RemoveBuff(downBuff);
    }

    /// <summary>Dev command: a blow on the Four-Tails' seal from the first player, that
    /// share of his bar (0.03 by default), bared or not.</summary>
    [ConCommand(commandName = "nsboss_seal", flags = ConVarFlags.ExecuteOnServer, helpText = "Naruto boss dev: nsboss_seal [share] = a blow on the Four-Tails' seal from the first player, that share of its bar (0.03 by default), bared or not")]
    private static void CCSeal(ConCommandArgs args)
    {
        // With no argument, the share defaults to 0.03.
        var share = args.Count > 0 ? args.GetArgFloat(0) : 0.03f;
        // Loops over a copy, because the blow can change the instance list mid-loop.
        foreach (var body in new List<CharacterBody>(CharacterBody.readOnlyInstancesList))
        {
            if (!NarutoBoss.IsBoss(body)) continue;
            var seal = body.GetComponent<NarutoBossSeal>();
            if (seal) seal.LabStrike(share);
        }
    }
}
