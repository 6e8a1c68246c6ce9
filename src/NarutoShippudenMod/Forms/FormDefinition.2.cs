using BepInEx.Configuration;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace NarutoShippudenMod.Forms
{
    /// <summary>
    /// Everything a transforming body needs beyond its own states: buffs,
    /// key, skills, renderers, camera, aura, lobby display, gauge tuning and
    /// callbacks.
    /// </summary>
    public class FormDefinition
    {
        public string bodyName;
        public BuffDef formBuff;
        public BuffDef gaugeBuff;
        public ConfigEntry<KeyboardShortcut> key;

        public SkillDef primary;
        public SkillDef secondary;
        public SkillDef utility;
        public SkillDef special;

        /// <summary>
        /// Which normal mesh children the active skin uses. Only those are
        /// shown again when the form ends; null shows them all.
        /// </summary>
        public System.Func<CharacterBody, string[]> skinRenderers;

        public string[] formRenderers = new string[0];
        public string[] normalRenderers = new string[0];

        /// <summary>
        /// Animator parameter set to 1 while the form is shown and 0 otherwise.
        /// Null for bodies whose model has no such parameter.
        /// </summary>
        public string animatorParameter;

        /// <summary>
        /// Multiplies the model's starting scale while shown; 1 leaves it unchanged.
        /// </summary>
        public float modelScale = 1f;

        /// <summary>
        /// Left at zero, the camera is not changed for the form.
        /// </summary>
        public Vector3 cameraPosition;
        public float cameraPivotOffset = 1.37f;

        public GameObject auraPrefab;
        public string auraChild = "Chest";

        public string nameToken;
        public string descriptionToken;
        public Sprite icon;
        public Color color = Color.red;

        public float gaugeMax = 100f;
        /// <summary>
        /// Gauge points needed before the form can be entered by key; bots wait for gaugeMax.
        /// </summary>
        public float enterThreshold = 25f;

        /// <summary>
        /// Gauge an active form burns per second; the form ends when the
        /// gauge reaches zero.
        /// </summary>
        public float drainPerSecond = 5f;

        /// <summary>
        /// State factories for entering and leaving the form. Without one the
        /// matching request does nothing.
        /// </summary>
        public System.Func<EntityState> enterState;
        public System.Func<EntityState> exitState;

        public System.Action<CharacterBody> onServerEnter;
        public System.Action<CharacterBody> onServerExit;
        /// <summary>
        /// Receives the leftover gauge as a fraction between 0 and 1 of gaugeMax.
        /// </summary>
        public System.Action<CharacterBody, float> onServerLeftover;
        public System.Action<CharacterBody, Transform, bool> onVisuals;
    }
}
