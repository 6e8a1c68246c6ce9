/*
 * Plain data record pairing a named child with a material and two flags.
 */
using UnityEngine;

namespace NarutoShippudenMod.Modules{
    public class CustomRendererInfo
    {
        public string childName;
        public Material material;
        public bool dontHotpoo;
        public bool ignoreOverlays;
    }
}
