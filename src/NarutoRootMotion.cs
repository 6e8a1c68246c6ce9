/*
 * Holds the character's shared static data and helpers. ShippudenRootMotion maps each clip name to
 * a flat float array of cumulative x,y,z root travel, three floats per sample at 30 samples per
 * second. ShippudenSkins builds the three skins once in Init and stores them in a static array
 * that the model's controller, the display's controller and DressClones all share, so Init has to
 * run before DressClones. Worn, Dress and SkinOf turn a skin index into the child objects to show.
 * ShippudenSounds resolves cue names with stock fallbacks and plays quieter one-shots. PuffSound
 * and ShippudenStates hook these into effects and entity-state registration.
 */
using System;
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    // ---------------------------------------------------------------
    //  Root-motion paths of the animation clips: cumulative x,y,z
    //  travel per sample, frame n at t = n/framesPerSecond.
    // ---------------------------------------------------------------
    public static class ShippudenRootMotion
    {
        /// <summary>Sample rate of the paths; frame n = n/framesPerSecond seconds.</summary>
        public const float framesPerSecond = 30f;

        /// <summary>Per-clip cumulative root travel (x,y,z per sample).</summary>
        public static readonly Dictionary<string, float[]> paths = new Dictionary<string, float[]>
        {
            { "cma01",      new float[]{-0f, -0f, 0f, -0.186f, 0.388f, 0f, -0.312f, 0.534f, 0f, -0.51f, 0.445f, 0f, -0.778f, 0.283f, 0f, -1.05f, 0.112f, 0f, -1.175f, 0.032f, 0f, -1.173f, 0.032f, 0f, -1.168f, 0.032f, 0f, -1.16f, 0.032f, 0f, -1.15f, 0.032f, 0f, -1.138f, 0.032f, 0f, -1.126f, 0.032f, 0f, -1.113f, 0.032f, 0f, -1.101f, 0.032f, 0f, -1.09f, 0.032f, 0f, -1.08f, 0.032f, 0f, -1.072f, 0.032f, 0f, -1.067f, 0.032f, 0f, -1.065f, 0.032f, 0f, -1.065f, 0.032f, 0f, -1.065f, 0.032f, 0f, -1.065f, 0.032f, 0f, -1.065f, 0.032f, 0f, -1.065f, 0.032f, 0f} },
            { "cmb01",      new float[]{-0f, -0f, 0f, 0.047f, -0f, 0f, 0.112f, -0f, 0f, 0.136f, -0f, 0f, 0.149f, -0f, 0f, 0.17f, -0f, 0f, 0.215f, -0f, 0f, 0.457f, -0f, 0f, 0.809f, -0f, 0f, 1.115f, -0f, 0f, 1.414f, -0f, 0f, 1.623f, -0f, 0f, 1.748f, -0f, 0f, 1.856f, -0f, 0f, 1.951f, -0f, 0f, 2.037f, -0f, 0f, 2.117f, -0f, 0f, 2.195f, -0f, 0f, 2.275f, -0f, 0f, 2.36f, -0f, 0f, 2.454f, -0f, 0f, 2.56f, -0f, 0f, 2.794f, -0f, 0f, 2.987f, -0f, 0f, 3.006f, -0f, 0f, 3.01f, -0f, 0f, 3.005f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f, 3f, -0f, 0f} },
            { "cmb02",      new float[]{-0f, -0f, 0f, -0.509f, -0f, 0f, -0.893f, -0f, 0f, -1.095f, -0f, 0f, -1.088f, -0f, 0f, -1.047f, -0f, 0f, -0.939f, -0f, 0f, -0.656f, -0f, 0f, -0.231f, -0f, 0f, 0.147f, -0f, 0f, 0.416f, -0f, 0f, 0.653f, -0f, 0f, 0.876f, -0f, 0f, 1.104f, -0f, 0f, 1.365f, -0f, 0f, 1.568f, -0f, 0f, 1.681f, -0f, 0f, 1.768f, -0f, 0f, 1.824f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f, 1.844f, -0f, 0f} },
            { "cmb09",      new float[]{-0f, -0f, 0f, 0.116f, -0f, 0f, 0.291f, -0f, 0f, 0.376f, -0f, 0f, 0.467f, -0f, 0f, 0.591f, -0f, 0f, 0.72f, -0f, 0f, 0.872f, -0f, 0f, 1.065f, -0f, 0f, 1.479f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f, 1.784f, -0f, 0f} },
            { "cmb10",      new float[]{-0f, -0f, 0f, 0.21f, -0f, 0f, 0.483f, -0f, 0f, 0.597f, -0f, 0f, 0.692f, -0f, 0f, 0.774f, -0f, 0f, 0.853f, -0f, 0f, 0.934f, -0f, 0f, 1.025f, -0f, 0f, 1.134f, -0f, 0f, 1.323f, -0f, 0f, 1.566f, -0f, 0f, 1.819f, -0f, 0f, 1.819f, -0f, 0f, 1.819f, -0f, 0f, 1.819f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.82f, -0f, 0f, 1.813f, -0f, 0f, 1.792f, -0f, 0f, 1.759f, -0f, 0f, 1.716f, -0f, 0f, 1.664f, -0f, 0f, 1.606f, -0f, 0f, 1.507f, -0f, 0f, 1.374f, -0f, 0f, 1.266f, -0f, 0f, 1.201f, -0f, 0f, 1.161f, -0f, 0f, 1.147f, -0f, 0f, 1.147f, -0f, 0f} },
            { "cmb11",      new float[]{-0f, -0f, 0f, 0.162f, 0.009f, 0f, 0.325f, 0.018f, 0f, 0.487f, 0.027f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f, 0.649f, 0.036f, 0f} },
            { "cmb12",      new float[]{-0f, -0f, 0f, 0.29f, -0f, 0f, 0.672f, -0f, 0f, 0.821f, -0f, 0f, 0.921f, -0f, 0f, 1.004f, -0f, 0f, 1.1f, -0f, 0f, 1.233f, -0f, 0f, 1.345f, -0f, 0f, 1.404f, -0f, 0f, 1.446f, -0f, 0f, 1.48f, -0f, 0f, 1.516f, -0f, 0f, 1.553f, -0f, 0f, 1.589f, -0f, 0f, 1.622f, -0f, 0f, 1.653f, -0f, 0f, 1.672f, -0f, 0f, 1.688f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f, 1.72f, -0f, 0f} },
            { "cmb13",      new float[]{-0f, -0f, 0f, 0.018f, -0f, 0f, 0.066f, -0f, 0f, 0.135f, -0f, 0f, 0.214f, -0f, 0f, 0.294f, -0f, 0f, 0.365f, -0f, 0f, 0.448f, -0f, 0f, 0.508f, -0f, 0f, 0.525f, -0f, 0f, 0.54f, -0f, 0f, 0.554f, -0f, 0f, 0.567f, -0f, 0f, 0.578f, -0f, 0f, 0.589f, -0f, 0f, 0.6f, -0f, 0f, 0.609f, -0f, 0f, 0.619f, -0f, 0f, 0.628f, -0f, 0f, 0.638f, -0f, 0f, 0.647f, -0f, 0f, 0.657f, -0f, 0f, 0.667f, -0f, 0f, 0.679f, -0f, 0f, 0.691f, -0f, 0f, 0.704f, -0f, 0f, 0.718f, -0f, 0f, 0.734f, -0f, 0f, 0.751f, -0f, 0f, 0.771f, -0f, 0f, 0.836f, -0f, 0f, 0.937f, -0f, 0f, 0.989f, -0f, 0f, 0.989f, -0f, 0f, 0.989f, -0f, 0f, 0.989f, -0f, 0f, 0.989f, -0f, 0f, 0.989f, -0f, 0f, 0.989f, -0f, 0f, 0.989f, -0f, 0f, 0.989f, -0f, 0f, 0.989f, -0f, 0f} },
            { "dsh0l",      new float[]{-0f, -0f, 0f, -0f, -0.384f, 0f, -0f, -0.82f, 0f, -0f, -0.892f, 0f, -0f, -0.919f, 0f, -0f, -0.923f, 0f, -0f, -0f, 0f, -0f, 0.676f, 0f, -0f, 0.82f, 0f, -0f, 0.871f, 0f, -0f, 0.908f, 0f, -0f, 0.923f, 0f, -0f, -0f, 0f, -0f, -0f, 0f} },
            { "skla_n1",    new float[]{-0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0.033f, -0f, 0.015f, -0.124f, -0f, 0.057f, -0.259f, -0f, 0.12f, -0.427f, -0f, 0.198f, -0.613f, -0f, 0.284f, -0.806f, -0f, 0.374f, -0.993f, -0f, 0.46f, -1.16f, -0f, 0.538f, -1.296f, -0f, 0.6f, -1.386f, -0f, 0.642f, -1.419f, -0f, 0.658f} },
            { "spl1_atk",   new float[]{-0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -0f, -0f, 0f, -15.435f, -0f, 0f, -15.435f, -0f, 0f, -15.435f, -0f, 0f, -15.435f, -0f, 0f, -15.435f, -0f, 0f, -15.435f, -0f, 0f, -15.435f, -0f, 0f, -15.435f, -0f, 0f, -15.435f, -0f, 0f, -15.435f, -0f, 0f, -15.435f, -0f, 0f, -15.439f, -0f, 0.023f, -15.45f, -0f, 0.09f, -15.466f, -0f, 0.196f, -15.489f, -0f, 0.337f, -15.516f, -0f, 0.509f, -15.547f, -0f, 0.708f, -15.582f, -0f, 0.93f, -15.62f, -0f, 1.171f, -15.66f, -0f, 1.426f, -15.702f, -0f, 1.692f, -15.745f, -0f, 1.963f, -15.788f, -0f, 2.237f, -15.831f, -0f, 2.509f, -15.873f, -0f, 2.774f, -15.913f, -0f, 3.029f, -15.951f, -0f, 3.27f, -15.986f, -0f, 3.492f, -16.018f, -0f, 3.691f, -16.045f, -0f, 3.863f, -16.067f, -0f, 4.004f, -16.084f, -0f, 4.11f, -16.095f, -0f, 4.177f, -16.098f, -0f, 4.2f, -15.989f, -0f, 4.188f, -15.678f, -0f, 4.153f, -15.187f, -0f, 4.098f, -14.538f, -0f, 4.025f, -13.754f, -0f, 3.937f, -12.857f, -0f, 3.836f, -11.87f, -0f, 3.726f, -10.816f, -0f, 3.607f, -9.717f, -0f, 3.484f, -8.594f, -0f, 3.359f, -7.474f, -0f, 3.232f, -6.375f, -0f, 3.109f, -5.32f, -0f, 2.991f, -4.334f, -0f, 2.88f, -3.437f, -0f, 2.779f, -3.682f, -0f, 2.175f, -4.272f, -0f, 1.239f, -4.991f, -0f, 0.378f, -5.621f, -0f, 0f, -5.996f, -0f, 0f, -6.161f, -0f, 0f, -6.208f, -0f, 0f, -6.227f, -0f, 0f, -6.244f, -0f, 0f, -6.26f, -0f, 0f, -6.275f, -0f, 0f, -6.288f, -0f, 0f, -6.3f, -0f, 0f, -6.311f, -0f, 0f, -6.321f, -0f, 0f, -6.329f, -0f, 0f, -6.337f, -0f, 0f, -6.344f, -0f, 0f, -6.35f, -0f, 0f, -6.354f, -0f, 0f, -6.359f, -0f, 0f, -6.362f, -0f, 0f, -6.365f, -0f, 0f, -6.367f, -0f, 0f, -6.369f, -0f, 0f, -6.37f, -0f, 0f, -6.371f, -0f, 0f, -6.372f, -0f, 0f, -6.372f, -0f, 0f, -6.373f, -0f, 0f, -6.373f, -0f, 0f, -6.373f, -0f, 0f, -6.373f, -0f, 0f} },
        };
    }

    // ---------------------------------------------------------------
    //  ShippudenSkins: NarutoShippuden's skins. The worn set follows
    //  each body's skinIndex.
    //  0 = classic (shippuden body + eyes), 1 = Sasuke's outfit
    //  (skin body + eyes), 2 = the cloak
    //  (cloak body + cloak + eyes). The eyes are worn by every skin;
    //  the rest toggle.
    // ---------------------------------------------------------------
    public static class ShippudenSkins
    {
        /// <summary>
        /// These five strings are child names looked up through the model's ChildLocator by Init
        /// and Dress, so each must match an entry registered there.
        /// </summary>
        public const string Body = "NarutoShippudenBody";
        public const string Eyes = "NarutoShippudenEyes";
        public const string SasukeOutfit = "NarutoSkinBody";
        public const string CloakBody = "NarutoSkinCloakBody";
        public const string Cloak = "NarutoSkinCloak";

        /// <summary>
        /// Null until Init runs, then holds classic, Sasuke and cloak in that order. Each position
        /// matches the row of the same index in worn and the body's skinIndex.
        /// </summary>
        public static SkinDef[] skins;

        /// <summary>Every part Dress toggles.</summary>
        public static readonly string[] all =
        {
            ShippudenSkins.Body,
            ShippudenSkins.Eyes,
            ShippudenSkins.SasukeOutfit,
            ShippudenSkins.CloakBody,
            ShippudenSkins.Cloak,
        };

        // which parts each skin wears
        private static readonly string[][] worn =
        {
            new[] { ShippudenSkins.Body, ShippudenSkins.Eyes },
            new[] { ShippudenSkins.SasukeOutfit, ShippudenSkins.Eyes },
            new[] { ShippudenSkins.CloakBody, ShippudenSkins.Cloak, ShippudenSkins.Eyes },
        };

        /// <summary>Parts a body wears (classic costume when there is no body).</summary>
        public static string[] Worn(CharacterBody body)
        {
            // The Unity object check treats a null or destroyed body as skin 0. Otherwise
            // skinIndex is cast to int, and any value out of range is handled by the int overload.
            return ShippudenSkins.Worn(body ? (int)body.skinIndex : 0);
        }

        /// <summary>Parts of the given skin, classic by default.</summary>
        public static string[] Worn(int skin)
        {
            // Any index outside 0..2 falls back to the classic row. For example, -1 or 3 both
            // return Body and Eyes.
            if (skin < 0 || skin >= worn.Length)
            {
                return worn[0];
            }
            // The stored row itself is returned, not a copy, so writing into the returned array
            // would change that skin's parts for every later caller.
            return worn[skin];
        }

        /// <summary>Builds the skins and gives them to the model and the display.</summary>
        public static void Init(CharacterModel model, GameObject display, Sprite defaultIcon)
        {
            // The model must carry a ChildLocator. Every Part call below looks up a child by name
            // and takes its gameObject.
            ChildLocator children = model.GetComponent<ChildLocator>();
            // A local function that captures children, so each skin definition can name its parts
            // by the constants above.
            GameObject Part(string name) { return children.FindChild(name).gameObject; }

            // classic: the shippuden body
            SkinDef classic = NarutoShippudenMod.Modules.Skins.CreateSkinDef(
                "DEFAULT_SKIN",
                defaultIcon,
                model.baseRendererInfos,
                model.gameObject,
                new[] { Part(ShippudenSkins.Body) },
                new[] { Part(ShippudenSkins.SasukeOutfit), Part(ShippudenSkins.CloakBody), Part(ShippudenSkins.Cloak) },
                null);

            // mastery: Sasuke's outfit
            string sasukeToken = "QUANENIA_NARUTOSHIPPUDEN_SKIN_SASUKE_NAME";
            // The icon is generated from four colours, and the same sprite is also handed to the
            // unlockable below.
            Sprite sasukeIcon = NarutoShippudenMod.Modules.Skins.CreateSkinIcon(
                new Color(0.85f, 0.86f, 0.9f),
                new Color(0.55f, 0.42f, 0.7f),
                new Color(0.2f, 0.22f, 0.35f),
                new Color(0.98f, 0.85f, 0.3f));

            // Shows the outfit and hides the classic body and both cloak parts. Eyes is in neither
            // list, so it is left as the model has it. The unlockable comes from ShippudenMastery,
            // built from the same token and icon.
            SkinDef sasuke = NarutoShippudenMod.Modules.Skins.CreateSkinDef(
                sasukeToken,
                sasukeIcon,
                model.baseRendererInfos,
                model.gameObject,
                new[] { Part(ShippudenSkins.SasukeOutfit) },
                new[] { Part(ShippudenSkins.Body), Part(ShippudenSkins.CloakBody), Part(ShippudenSkins.Cloak) },
                ShippudenMastery.Unlockable(sasukeToken, sasukeIcon));

            // false son: the cloak
            string cloakToken = "QUANENIA_NARUTOSHIPPUDEN_SKIN_CLOAK_NAME";
            // The same pattern as the Sasuke icon, with a different set of four colours.
            Sprite cloakIcon = NarutoShippudenMod.Modules.Skins.CreateSkinIcon(
                new Color(0.92f, 0.9f, 0.86f),
                new Color(0.75f, 0.2f, 0.18f),
                new Color(0.22f, 0.24f, 0.36f),
                new Color(0.95f, 0.5f, 0.15f));

            // Shows both cloak parts and hides the other two bodies, again leaving Eyes out of
            // both lists. Its unlockable comes from ShippudenFalseSon instead of ShippudenMastery.
            SkinDef false_son = NarutoShippudenMod.Modules.Skins.CreateSkinDef(
                cloakToken,
                cloakIcon,
                model.baseRendererInfos,
                model.gameObject,
                new[] { Part(ShippudenSkins.CloakBody), Part(ShippudenSkins.Cloak) },
                new[] { Part(ShippudenSkins.Body), Part(ShippudenSkins.SasukeOutfit) },
                ShippudenFalseSon.Unlockable(cloakToken, cloakIcon));

            // The order here defines the skin indices 0, 1 and 2. It has to stay in step with the
            // rows of worn, or Dress will paint a different part set from the one the selected
            // skin shows.
            ShippudenSkins.skins = new[] { classic, sasuke, false_son };

            // Adds a new controller to the model without checking for an existing one, unlike the
            // display branch below.
            model.gameObject.AddComponent<ModelSkinController>().skins = ShippudenSkins.skins;

            // and the display wears them too
            ModelSkinController displayController = display.GetComponent<ModelSkinController>();
            // Reuses a controller the display prefab already has, and adds one only when none is
            // found.
            if (!displayController)
            {
                displayController = display.AddComponent<ModelSkinController>();
            }
            // The model and the display are given the same array instance, so both list the skins
            // at the same indices.
            displayController.skins = ShippudenSkins.skins;
        }

        /// <summary>
        /// Gives the clone body prefab the same skin set (NarutoShippudenMod.Modules.Skins.AddMinionSkin),
        /// one minion skin per skin.
        /// </summary>
        public static void DressClones(GameObject cloneBodyPrefab)
        {
            // If Init has not run yet, clones get no skins at all and nothing is queued for later.
            // A caller must therefore call Init first.
            if (ShippudenSkins.skins == null)
            {
                // the caster's skins have not been built yet
                return;
            }
            foreach (SkinDef skin in ShippudenSkins.skins)
            {
                // The same SkinDef is passed in both argument positions, so each clone skin lines
                // up with the caster skin of the same index.
                NarutoShippudenMod.Modules.Skins.AddMinionSkin(skin, cloneBodyPrefab, skin);
            }
        }

        /// <summary>Paints one of the skins' part sets onto an instantiated copy.</summary>
        public static void Dress(GameObject copy, int skin)
        {
            // A null or destroyed copy, or one without a ChildLocator, leaves everything
            // unchanged.
            ChildLocator children = copy ? copy.GetComponent<ChildLocator>() : null;
            if (!children)
            {
                return;
            }
            // Out-of-range indices give the classic set here, through Worn's fallback.
            string[] wanted = ShippudenSkins.Worn(skin);
            // Walks every known part rather than only the wanted ones, so parts left over from
            // another skin are switched off. For skin 2: Body off, Eyes on, SasukeOutfit off,
            // CloakBody on, Cloak on.
            foreach (string part in ShippudenSkins.all)
            {
                Transform model = children.FindChild(part);
                // A part the copy does not have is skipped, not treated as an error.
                if (model)
                {
                    // Array.IndexOf compares the strings by value, so a part is active exactly
                    // when its name appears in the wanted row.
                    model.gameObject.SetActive(Array.IndexOf(wanted, part) >= 0);
                }
            }
        }

        /// <summary>
        /// Reads the skinIndex of the body behind a model, 0 without a model or body.
        /// </summary>
        public static int SkinOf(Transform model)
        {
            // Looks for the CharacterModel on the given transform itself, not on its parents or
            // children.
            CharacterModel characterModel = model ? model.GetComponent<CharacterModel>() : null;
            // A missing model, missing CharacterModel or missing body all fall back to the classic
            // index 0.
            if (!characterModel || !characterModel.body)
            {
                return 0;
            }
            // Casts skinIndex to int. The result can then be passed straight to Dress or Worn,
            // which clamp bad values to classic.
            return (int)characterModel.body.skinIndex;
        }
    }

    // ---------------------------------------------------------------
    //  ShippudenSounds
    //  Every sound cue of the character.
    // ---------------------------------------------------------------
    public static class ShippudenSounds
    {
        public static readonly string[] soundbanks =
        {
            "char_loader",
            "char_Merc",
            "char_Mage",
            "char_Croco",
            "char_bandit2",
            "char_Huntress",
            "Boss_Brother",
        };

        /// <summary>
        /// The output bus volume that PuffSound passes to PlayQuiet, scaling the clone puff to half
        /// level.
        /// </summary>
        public const float clonePuffVolume = 0.5f;

        // Each cue comes from the voice pack (NarutoShippudenMod.Modules.StormVoice),
        // with a stock sound as fallback.
        public static string comboSwing { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.ComboSwing, "Play_loader_m1_swing"); } }
        /// <summary>
        /// Each property calls StormVoice.Sfx on every read, with no caching, passing its own cue
        /// and a stock event name as the fallback. Several cues share a fallback: comboHit and
        /// hordeLanding use the same impact event.
        /// </summary>
        public static string comboHit { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.ComboHit, "Play_loader_m1_impact"); } }
        public static string comboFinisherHit { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.ComboFinisherHit, "Play_loader_m2_impact"); } }
        public static string diveKickLand { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.DiveKickLand, "Play_acrid_shift_land"); } }
        /// <summary>
        /// rasenganForm and rasenShurikenForm fall back to the same charge event.
        /// </summary>
        public static string rasenganForm { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.RasenganForm, "Play_mage_m2_charge"); } }
        /// <summary>
        /// rasenganDash and rasenShurikenDash share this release fallback.
        /// </summary>
        public static string rasenganDash { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.RasenganDash, "Play_loader_shift_release"); } }
        /// <summary>
        /// rasenganBlast and rasenShurikenBlast fall back to the same explosion event.
        /// </summary>
        public static string rasenganBlast { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.RasenganBlast, "Play_item_proc_vagrantNova_explode"); } }
        public static string clonePuff { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.ClonePuff, "Play_bandit2_shift_exit"); } }
        public static string cloneExperience { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.CloneExperience, "Play_item_proc_crit_cooldown"); } }
        /// <summary>
        /// fumaThrow and rasenShurikenBurst share this throw fallback.
        /// </summary>
        public static string fumaThrow { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.FumaThrow, "Play_huntress_m2_throw"); } }
        public static string fumaHit { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.FumaHit, "Play_huntress_m2_impact"); } }
        public static string hordeLanding { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.HordeLanding, "Play_loader_m1_impact"); } }
        public static string rasenShurikenForm { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.RasenShurikenForm, "Play_mage_m2_charge"); } }
        public static string rasenShurikenDash { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.RasenShurikenDash, "Play_loader_shift_release"); } }
        public static string rasenShurikenBurst { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.RasenShurikenBurst, "Play_huntress_m2_throw"); } }
        public static string rasenShurikenBlast { get { return NarutoShippudenMod.Modules.StormVoice.Sfx(NarutoSfx.RasenShurikenBlast, "Play_item_proc_vagrantNova_explode"); } }

        /// <summary>
        /// A one-shot at a quieter level, posted on a scratch emitter
        /// that is destroyed after three seconds.
        /// </summary>
        public static void PlayQuiet(string soundEvent, Vector3 position, float volume)
        {
            // A fresh emitter object is created on each call, so overlapping calls never share a
            // volume setting.
            GameObject emitter = new GameObject("NarutoQuietSound");
            // The position is set before posting, so the sound plays from the given point.
            emitter.transform.position = position;
            // Delegates to the emitter overload, which applies the volume and posts the event.
            ShippudenSounds.PlayQuiet(soundEvent, emitter, volume);
            // The emitter is destroyed three seconds after the call, whatever the length of the
            // sound that was posted on it.
            UnityEngine.Object.Destroy(emitter, 3f);
        }

        /// <summary>
        /// As PlayQuiet, on an emitter the caller keeps: the emitter's output volume
        /// is set for every default listener, then the event is posted.
        /// </summary>
        public static void PlayQuiet(string soundEvent, GameObject emitter, float volume)
        {
            // Volume in Wwise is set per emitter-listener pair, so the level is applied once for
            // each registered default listener.
            foreach (AkAudioListener listener in AkAudioListener.DefaultListeners.ListenerList)
            {
                // Listeners that have been destroyed but are still in the list are skipped by the
                // Unity object check.
                if (listener)
                {
                    // This runs before PostEvent so the event starts at the lowered level. With no
                    // default listeners, nothing is set and the event plays at the emitter's
                    // current level.
                    AkSoundEngine.SetGameObjectOutputBusVolume(emitter, listener.gameObject, volume);
                }
            }
            // Posts the event on the emitter it was given, after the volume loop.
            AkSoundEngine.PostEvent(soundEvent, emitter);
        }
    }

    // ---------------------------------------------------------------
    //  PuffSound
    //  Quiet clone puff when an effect flagged with genericBool starts.
    // ---------------------------------------------------------------
    public class PuffSound : MonoBehaviour
    {
        /// <summary>
        /// Runs once, when the effect object first becomes active.
        /// </summary>
        private void Start()
        {
            EffectComponent effect = this.GetComponent<EffectComponent>();
            // The puff plays only when the effect carries data with genericBool set. An effect
            // without EffectComponent or data stays silent.
            if (effect && effect.effectData != null && effect.effectData.genericBool)
            {
                // Uses the effect's own object as the emitter instead of a scratch one, so the
                // sound follows the effect and this code sets no destroy timer on it.
                ShippudenSounds.PlayQuiet(ShippudenSounds.clonePuff, this.gameObject, ShippudenSounds.clonePuffVolume);
            }
        }
    }

    // ---------------------------------------------------------------
    //  ShippudenStates
    //  Registers the character's entity states.
    // ---------------------------------------------------------------
    public static class ShippudenStates
    {
        /// <summary>
        /// Registers 18 state types, one call each: 13 from SkillStates and 5 from Clones.
        /// </summary>
        public static void Init()
        {
            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.ShippudenMain));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.NarutoIntro));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.ShippudenPrimary));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.UzumakiCombo));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.AirUzumaki));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.DiveKick));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.RasenganForm));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.RasenganDash));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.FumaShuriken));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.RasenShurikenForm));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.RasenShurikenDash));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.UzumakiRendan));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates.TalkNoJutsu));

            // The remaining registrations are the clone states from the Clones namespace, through
            // the same AddEntityState call.
            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.Clones.CloneAppear));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.Clones.CloneVanish));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.Clones.CloneRasengan));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.Clones.CloneArrive));

            NarutoShippudenMod.Modules.Content.AddEntityState(typeof(NarutoShippudenMod.Survivors.NarutoShippuden.Clones.CloneFinisher));
        }
    }
}
