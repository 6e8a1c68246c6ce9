/*
 * Adds swinging physics to four named tail root bones by attaching the game's DynamicBone
 * component through reflection, looked up by type name at run time. Setup must run first: it
 * caches the type, adds a disabled DynamicBone to each listed root found in the model and sets its
 * fields by name. SetEnabled and Report find these components by type and keep only those whose
 * m_Root name is in the same list. Until Setup has found the type, both return early: SetEnabled
 * does nothing and Report returns a fixed message.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using R2API;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.FourTails
{
    /// <summary>
    /// The Four-Tails' tails swinging through the game's own DynamicBone,
    /// looked up by name from Assembly-CSharp:
    ///   Setup      - a DynamicBone on each tail's root, disabled
    ///   SetEnabled - switches the tails' DynamicBones on or off
    ///   Report     - what the diagnostics say about each root bone
    /// </summary>
    public static class TailPhysics
    {
        /// <summary>
        /// Name prefix shared by the tail bones; Report strips it to shorten its output.
        /// </summary>
        const string P = "2nrt00t0 ";

        /// <summary>
        /// Names must match the model's transforms exactly; any not found are skipped.
        /// </summary>
        static readonly string[] roots = { P + "tail_l01", P + "tail_l07",
                                           P + "tail_r01", P + "tail_r07" };

        /// <summary>
        /// Null until Setup resolves the type.
        /// </summary>
        static Type boneType;

        public static void Setup(GameObject model)
        {
            if (!model) return;
            boneType = Type.GetType("DynamicBone, Assembly-CSharp");
            if (boneType == null)
            {
                Log.Warning("the game's DynamicBone wasn't found: the Four-Tails' tails won't swing");
                return;
            }
            var bones = new Dictionary<string, Transform>();
            // Includes inactive children; when names repeat, the first in hierarchy order wins.
            foreach (Transform t in model.GetComponentsInChildren<Transform>(true))
            {
                if (!bones.ContainsKey(t.name)) bones[t.name] = t;
            }
            int count = 0;
            foreach (string name in roots)
            {
                if (!bones.TryGetValue(name, out Transform bone)) continue;
                Component db = bone.gameObject.AddComponent(boneType);
                // Each Set is skipped without error if the field is missing or the value's type
                // does not match it.
                Set(db, "m_Root", bone);
                Set(db, "m_UpdateRate", 60.0f);
                // A heavy tail: damped, with only a slight bounce
                Set(db, "m_Damping", 0.12f);
                Set(db, "m_Elasticity", 0.06f);
                Set(db, "m_Stiffness", 0.25f);
                Set(db, "m_Inert", 0.4f);
                Set(db, "m_Radius", 0.12f);
                Set(db, "m_EndLength", 0.5f);
                Set(db, "m_Gravity", new Vector3(0.0f, -0.003f, 0.0f));
                ((Behaviour)db).enabled = false;
                count++;
            }
            Log.Info(string.Format("the Four-Tails: {0} tails swinging", count));
        }

        public static void SetEnabled(Transform model, bool on)
        {
            if (!model || boneType == null) return;
            // m_Root is read back to tell the tail components apart from any other DynamicBones in
            // the model.
            FieldInfo rootField = boneType.GetField("m_Root",
                BindingFlags.Instance | BindingFlags.Public);
            foreach (Component db in model.GetComponentsInChildren(boneType, true))
            {
                Transform root = rootField != null
                    ? rootField.GetValue(db) as Transform : null;
                if (root && Array.IndexOf(roots, root.name) >= 0)
                    ((Behaviour)db).enabled = on;
            }
        }

        // What the diagnostics show for the tails: whether each tail's
        // DynamicBone is on, the offset and scale of each bone down the tail,
        // and the bounds of the Four-Tails' renderers
        public static string Report(GameObject bodyObject)
        {
            CharacterBody body = bodyObject
                ? bodyObject.GetComponent<CharacterBody>() : null;
            Transform model = body && body.modelLocator
                ? body.modelLocator.modelTransform : null;
            if (!model || boneType == null) return "no model or no DynamicBone";

            var sb = new StringBuilder();
            sb.Append(string.Format("model scale {0:0.00}; ", model.localScale.x));
            FieldInfo rootField = boneType.GetField("m_Root",
                BindingFlags.Instance | BindingFlags.Public);
            foreach (Component db in model.GetComponentsInChildren(boneType, true))
            {
                Transform root = rootField != null
                    ? rootField.GetValue(db) as Transform : null;
                if (!root || Array.IndexOf(roots, root.name) < 0) continue;
                sb.Append(string.Format("{0} on={1}:", root.name.Substring(P.Length),
                    ((Behaviour)db).enabled));
                // Follows the first child at each level down the tail, printing each bone's local
                // offset length and world x-scale.
                for (Transform bone = root; bone; bone = bone.childCount > 0 ? bone.GetChild(0) : null)
                {
                    sb.Append(string.Format(" {0:0.00}/{1:0.00}",
                        bone.localPosition.magnitude, bone.lossyScale.x));
                }
                sb.Append("; ");
            }
            foreach (Renderer r in model.GetComponentsInChildren<Renderer>(true))
            {
                // Only renderers whose names start with "FourTails" are listed.
                if (r.name.StartsWith("FourTails"))
                    sb.Append(string.Format("{0} active={1} bounds={2}; ",
                        r.name, r.gameObject.activeInHierarchy, r.bounds.size));
            }
            return sb.ToString();
        }

        static void Set(Component component, string name, object value)
        {
            // Only public instance fields; IsInstanceOfType tests the boxed value, so a float
            // matches a float field but a double would not.
            FieldInfo field = component.GetType().GetField(name,
                BindingFlags.Instance | BindingFlags.Public);
            if (field != null && field.FieldType.IsInstanceOfType(value))
                field.SetValue(component, value);
        }
    }
}
