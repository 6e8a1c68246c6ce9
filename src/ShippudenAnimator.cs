/*
 * Holds shared animator layer names and a table of clip lengths for the survivor's animations.
 * Resolve picks a state name that exists on a named layer and falls back when the layer or the
 * state is missing. ClipLength maps a clip name to its stored length and returns a default of 1
 * for names not in the table. Both are stateless static helpers, and the only shared state is a
 * read-only dictionary built once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenAnimator
    {
        public const string FullBody = "FullBody, Override";
        public const string Rate = "Roll.playbackRate";
        public const string FaceLayer = "Face, Override";

        public static string Resolve(Animator animator, string layerName, string stateName, string fallbackStateName)
        {
            // A null or destroyed animator can't be queried, so the requested name is returned
            // unchanged rather than the fallback.
            if (!animator)
            {
                return stateName;
            }

            var layerIndex = animator.GetLayerIndex(layerName);
            if (layerIndex < 0)
            {
                return fallbackStateName;
            }

            // HasState takes a hashed name, so the string is hashed first; e.g. asking for
            // "Uzumaki2Clone" on a layer that lacks it yields fallbackStateName.
            return animator.HasState(layerIndex, Animator.StringToHash(stateName)) ? stateName : fallbackStateName;
        }

        private static readonly Dictionary<string, float> clipLengths = new Dictionary<string, float>()
        {
            { "Uzumaki1", 0.53333336f },
            { "Uzumaki2", 0.93333334f },
            { "Uzumaki3", 0.8666667f },
            { "Uzumaki4", 0.8f },
            { "AirUzumaki1", 0.53333336f },
            { "AirUzumaki2", 0.6666667f },
            { "DiveKickStart", 0.16666667f },
            { "DiveKickLand", 0.46666667f },
            { "RasenganForm", 0.4f },
            { "RasenganHit", 0.73333335f },
            { "RasenganMiss", 0.6f },
            { "RasenganAirStart", 0.1f },
            { "RasenganAirLand", 0.8333333f },
            { "RasenShurikenForm", 0.53333336f },
            { "RasenShurikenHit", 0.8666667f },
            { "HengeOut", 0.33333334f },
            { "CloneCombo1", 0.6666667f },
            { "CloneCombo2", 0.6666667f },
            { "CloneCombo3", 0.6666667f },
            { "CloneCombo4", 0.53333336f },
            { "CloneFinisher", 0.6666667f },
            { "CloneSeal", 0.46666667f },
            { "CloneArrive", 0.6333333f },
            { "Land", 0.46666667f },
            { "Uzumaki2Clone", 1.3333334f },
            { "Uzumaki3Clone", 1.3333334f },
            { "Uzumaki4Clone1", 1.2666667f },
            { "Uzumaki4Clone2", 1.2666667f },
            { "AirUzumaki2Clone", 0.76666665f },
            { "RasenganFormClone", 0.4f },
            { "PairStart", 1.8f },
            { "PairCharge", 0.9f },
            { "PairClash", 1.2f },
            { "PairEnd", 1.2f }
        };

        /// <summary>
        /// Unknown names get 1 instead of throwing; e.g. "Uzumaki2" gives 0.93333334f, while a name
        /// absent from the table gives 1.
        /// </summary>
        public static float ClipLength(string clip)
        {
            return clipLengths.TryGetValue(clip, out var length) ? length : 1f;
        }
    }
}
