/*
 * Helps pick animator states and timings. Resolve chooses between a state and its fallback,
 * depending on whether the controller has that state on a named layer. ClipLength reads a fixed
 * table of clip lengths by name.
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

        /// <summary>
        /// Keys are case-sensitive state names; any name not listed here gives 1 from ClipLength.
        /// </summary>
        private static readonly Dictionary<string, float> clipLengths = new Dictionary<string, float>
        {
            { "Uzumaki1", 0.53333336f }, { "Uzumaki2", 0.93333334f }, { "Uzumaki3", 0.8666667f }, { "Uzumaki4", 0.8f },
            { "AirUzumaki1", 0.53333336f }, { "AirUzumaki2", 0.6666667f }, { "DiveKickStart", 0.16666667f },
            { "DiveKickLand", 0.46666667f }, { "RasenganForm", 0.4f }, { "RasenganHit", 0.73333335f },
            { "RasenganMiss", 0.6f }, { "RasenganAirStart", 0.1f }, { "RasenganAirLand", 0.8333333f },
            { "RasenShurikenForm", 0.53333336f }, { "RasenShurikenHit", 0.8666667f }, { "HengeOut", 0.33333334f },
            { "CloneCombo1", 0.6666667f }, { "CloneCombo2", 0.6666667f }, { "CloneCombo3", 0.6666667f },
            { "CloneCombo4", 0.53333336f }, { "CloneFinisher", 0.6666667f }, { "CloneSeal", 0.46666667f },
            { "CloneArrive", 0.6333333f }, { "Land", 0.46666667f }, { "Uzumaki2Clone", 1.3333334f },
            { "Uzumaki3Clone", 1.3333334f }, { "Uzumaki4Clone1", 1.2666667f }, { "Uzumaki4Clone2", 1.2666667f },
            { "AirUzumaki2Clone", 0.76666665f }, { "RasenganFormClone", 0.4f }, { "PairStart", 1.8f },
            { "PairCharge", 0.9f }, { "PairClash", 1.2f }, { "PairEnd", 1.2f }
        };

        /// <summary>
        /// The checks run in order: a missing animator returns stateName unchecked, a missing layer
        /// returns the fallback, and otherwise the state hash decides. For example,
        /// Resolve(animator, FullBody, "Uzumaki2Clone", "Uzumaki2") yields "Uzumaki2" if FullBody
        /// lacks that state.
        /// </summary>
        public static string Resolve(Animator animator, string layerName, string stateName, string fallbackStateName)
        {
            if (!animator) return stateName;
            int layerIndex = animator.GetLayerIndex(layerName);
            if (layerIndex < 0) return fallbackStateName;
            int stateHash = Animator.StringToHash(stateName);
            return animator.HasState(layerIndex, stateHash) ? stateName : fallbackStateName;
        }

        public static float ClipLength(string clip)
        {
            float length;
            // For example, "PairStart" gives 1.8, and an unlisted name such as "Dash" gives 1.
            return clipLengths.TryGetValue(clip, out length) ? length : 1f;
        }
    }
}
