using System;
using System.Collections.Generic;
using System.Reflection;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails {
/// <summary>
/// The tails' own motion, using the game's DynamicBone component, found by reflection:
/// one is added at the root of each tail chain and swings the transforms under it.
/// </summary>
public static class TailPhysics {
    /// <summary>
    /// Prepended to every root name and cut off again in Report.
    /// </summary>
    const string rootPrefix = "2nrt00t0 ";

    //the root bone of each tail chain
    static readonly string[] roots = {
        rootPrefix+"tail_l01", rootPrefix+"tail_l07", rootPrefix+"tail_r01", rootPrefix+"tail_r07",
    };

    /// <summary>
    /// Stays null until Setup finds the type; SetEnabled and Report then do nothing.
    /// </summary>
    static Type boneType;

    /// <param name="model">the model whose tail bones get a DynamicBone each</param>
    public static void Setup(GameObject model) {
        if (!model) return;
        // Type.GetType returns null rather than throwing when the type isn't there.
        boneType = Type.GetType("DynamicBone, Assembly-CSharp");
        if (boneType==null) {
            Log.Warning("the game's DynamicBone wasn't found: the Four-Tails' tails won't swing");
            return;
        }

        //the skeleton is indexed by name once, the first transform of each name winning
        Dictionary<string, Transform> byName = new Dictionary<string, Transform>();
        // Inactive transforms are included, so tails on hidden parts are still found.
        foreach (Transform t in model.GetComponentsInChildren<Transform>(true)) {
            if (!byName.ContainsKey(t.name)) byName[t.name] = t;
        }

        int set = 0;
        foreach (string rootName in roots) {
            // A missing root is skipped; the logged count shows how many were found.
            if (!byName.TryGetValue(rootName, out Transform root)) continue;
            // Each call adds another bone per root, so Setup is meant to run once per model.
            Component bone = root.gameObject.AddComponent(boneType);
            //configured, then left switched off until SetEnabled turns it on
            Set(bone, "m_Root", root);
            Set(bone, "m_UpdateRate", 60f);
            Set(bone, "m_Damping", 0.12f);
            Set(bone, "m_Elasticity", 0.06f);
            Set(bone, "m_Stiffness", 0.25f);
            Set(bone, "m_Inert", 0.4f);
            Set(bone, "m_Radius", 0.12f);
            Set(bone, "m_EndLength", 0.5f);
            //a slight pull toward world-down
            Set(bone, "m_Gravity", new Vector3(0f, -0.003f, 0f));
            ((Behaviour)bone).enabled = false;
            set++;
        }
        Log.Info($"the Four-Tails: {set} tails swinging");
    }

    /// <summary>
    /// switches the swinging of the model's tail DynamicBones on or off</summary>
    public static void SetEnabled(Transform model, bool on) {
        if (!model || boneType==null) return;
        FieldInfo rootField = boneType.GetField("m_Root", BindingFlags.Public|BindingFlags.Instance);
        foreach (Component bone in model.GetComponentsInChildren(boneType, true)) {
            Transform root = rootField!=null ? rootField.GetValue(bone) as Transform : null;
            // Only bones rooted at a tail are touched; any other DynamicBone on the model keeps
            // its state.
            if (root && Array.IndexOf(roots, root.name)>=0
                     ) ((Behaviour)bone).enabled = on;
        }
    }

    static void Set(Component component, string name, object value) {
        FieldInfo field = component.GetType().GetField(name,
            BindingFlags.Public|BindingFlags.Instance);
        // A missing field or a mismatched type is skipped silently. The value must box to the
        // field's exact type: 60f sets a float field, while 60 would not.
        if (field!=null && field.FieldType.IsInstanceOfType(value)) field.SetValue(component, value);
    }

    /// <summary>what one Four-Tails body's tail bones are, for a debug dump</summary>
    public static string Report(GameObject bodyObject) {
        CharacterBody body = bodyObject ? bodyObject.GetComponent<CharacterBody>() : null;
        Transform model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
        if (!model || boneType==null) return "no model or no DynamicBone";
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        text.Append($"model scale {model.localScale.x:0.00}; ");
        FieldInfo rootField = boneType.GetField("m_Root", BindingFlags.Public|BindingFlags.Instance);
        foreach (Component bone in model.GetComponentsInChildren(boneType, true)) {
            Transform root = rootField!=null ? rootField.GetValue(bone) as Transform : null;
            if (!root || Array.IndexOf(roots, root.name)<0) continue;
            text.Append($"{root.name.Substring(rootPrefix.Length)} on={((Behaviour)bone).enabled}:");
            // Follows only the first child at each level, one line per bone down the chain.
            for (Transform t = root; t; t = t.childCount>0 ? t.GetChild(0) : null) {
                text.Append($" {t.localPosition.magnitude:0.00}/{t.lossyScale.x:0.00}");
            }
            text.Append("; ");
        }
        foreach (Renderer r in model.GetComponentsInChildren<Renderer>(true)) {
            if (r.name.StartsWith("FourTails")) {
                text.Append($"{r.name} active={r.gameObject.activeInHierarchy} bounds={r.bounds.size}; ");
            }
        }
        return text.ToString();
    }
}
}
