using BepInEx.Configuration;
using EntityStates;
using KizunaMod;
using NarutoShippudenMod.Modules;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using static RoR2.CameraTargetParams;
using static RoR2.GenericSkill;

namespace NarutoShippudenMod.Forms
{
    /// <summary>
    /// The visual and timing half of a transformation.
    ///
    /// The displayed form follows the synced buff. Skill overrides, renderers,
    /// model scale, camera and aura change only when the displayed state
    /// changes. The gauge drain runs on the server.
    /// </summary>
    public class FormController : MonoBehaviour
    {
        /// <summary>
        /// Seconds the form must have been shown before the key may end it, so one press does not
        /// enter and leave at once.
        /// </summary>
        private const float minimumFormAge = 0.6f;
        /// <summary>
        /// Seconds a local reveal or hide overrides the buff while the synced buff catches up.
        /// </summary>
        private const float pendingTime = 1.5f;
        /// <summary>
        /// Used both as the camera override priority and as its blend time in seconds.
        /// </summary>
        private const float cameraBlend = 0.5f;

        public FormDefinition definition;

        private CharacterBody body;
        private EntityStateMachine bodyMachine;
        private EntityStateMachine weaponMachine;
        private Transform model;
        private Animator animator;
        private Vector3 modelScale = Vector3.one;

        private bool shown;
        private int phase;
        private float shownAt;
        private float pendingUntil = -1f;
        private float leavingUntil = -1f;

        private bool cameraOverridden;
        private CameraParamsOverrideHandle cameraHandle;
        private GameObject aura;

        /// <summary>
        /// Stock and recharge of one skill slot, parked while the other half
        /// of the slot is shown; they belong to the skill that was parked.
        /// </summary>
        private struct SkillState
        {
            public bool saved;
            public SkillDef def;
            public int stock;
            public float stopwatch;
            public float time;
        }

        /// <summary>
        /// Index 0 to 3 is primary, secondary, utility, special, matching the slot order in
        /// SwapSkills.
        /// </summary>
        private readonly SkillState[] ownSkills = new SkillState[4];
        private readonly SkillState[] formSkills = new SkillState[4];
        /// <summary>
        /// True while the form skills sit on the slots; guards against applying or removing the
        /// override twice.
        /// </summary>
        private bool overridden;

        /// <summary>
        /// Registers a form for its body and adds its rows to the lobby skill
        /// list.
        /// </summary>
        public static void Register(FormDefinition definition)
        {
            // A body may have several forms; its pick in the form row says which one it uses.
            if (!definitions.TryGetValue(definition.bodyName, out List<FormDefinition> forms))
            {
                definitions[definition.bodyName] = forms = new List<FormDefinition>();
            }
            forms.Add(definition);

            KizunaSkillList.Register(definition.bodyName, () => LobbyRows(definition));
        }

        private static readonly Dictionary<string, List<FormDefinition>> definitions = new Dictionary<string, List<FormDefinition>>();

        private static IEnumerable<KizunaSkillList.Row> LobbyRows(FormDefinition definition)
        {
            // Falls back to "X" as the shown label when the form has no key entry.
            string key = Config.KeyLabel(definition.key != null ? definition.key.Value.MainKey.ToString() : "X", true);

            yield return KizunaSkillList.Key(definition.icon, definition.nameToken, definition.descriptionToken, definition.color, key);

            foreach (SkillDef skill in new SkillDef[] { definition.primary, definition.secondary, definition.utility, definition.special })
            {
                if (skill)
                {
                    yield return KizunaSkillList.Skill(skill, definition.color);
                }
            }
        }

        /// <summary>
        /// The form registered for the body, or null.
        /// </summary>
        public static FormDefinition DefinitionOf(CharacterBody body)
        {
            if (!body || body.bodyIndex == BodyIndex.None)
            {
                return null;
            }

            string name = BodyCatalog.GetBodyName(body.bodyIndex);

            // Bodies without a registered form get null, so every static entry point quietly does
            // nothing for them.
            if (name == null || !definitions.TryGetValue(name, out List<FormDefinition> forms))
            {
                return null;
            }

            // The form whose choice sits in one of the body's skill slots (the form row); without
            // one, the first registered.
            return forms.Find(form => form.choice && body.GetComponents<GenericSkill>().Any(skill => skill.skillDef == form.choice)) ?? forms[0];
        }

        /// <summary>
        /// Whether the form is currently displayed.
        /// </summary>
        public static bool Shown(CharacterBody body)
        {
            FormController controller = body ? body.GetComponent<FormController>() : null;

            return controller && controller.shown;
        }

        /// <summary>
        /// Immediate reveal or hide. The synced buff still arrives on its own
        /// schedule, so a short pending period bridges the gap.
        /// </summary>
        public static void ShowNow(GameObject bodyObject, bool on)
        {
            FormController controller = bodyObject ? bodyObject.GetComponent<FormController>() : null;

            if (!controller)
            {
                return;
            }

            if (on)
            {
                controller.pendingUntil = Time.time + pendingTime;
                controller.leavingUntil = -1f;
            }
            else
            {
                controller.leavingUntil = Time.time + pendingTime;
                controller.pendingUntil = -1f;
            }

            controller.Refresh();
        }

        /// <summary>
        /// Whether entering the form is allowed for this body right now.
        /// </summary>
        public static bool CanEnter(CharacterBody body)
        {
            FormDefinition definition = DefinitionOf(body);

            return definition != null
                && body.healthComponent
                && body.healthComponent.alive
                && !body.HasBuff(definition.formBuff)
                && !Shown(body)
                && body.GetBuffCount(definition.gaugeBuff) >= definition.enterThreshold;
        }

        /// <summary>
        /// Queues the form's enter state on the Body machine.
        /// </summary>
        public static void RequestEnter(CharacterBody body)
        {
            FormDefinition definition = DefinitionOf(body);
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");

            if (definition == null || definition.enterState == null || !machine)
            {
                return;
            }

            // Enter uses PrioritySkill and exit only Skill, so entering can break into more states
            // than leaving can.
            machine.SetInterruptState(definition.enterState(), InterruptPriority.PrioritySkill);
        }

        /// <summary>
        /// Queues the form's exit state on the Body machine.
        /// </summary>
        public static void RequestExit(CharacterBody body)
        {
            FormDefinition definition = DefinitionOf(body);
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(body.gameObject, "Body");

            if (definition == null || definition.exitState == null || !machine)
            {
                return;
            }

            machine.SetInterruptState(definition.exitState(), InterruptPriority.Skill);
        }

        /// <summary>
        /// Server side: adds the form buff and runs the enter callback.
        /// </summary>
        public static void ServerEnter(CharacterBody body)
        {
            FormDefinition definition = DefinitionOf(body);

            // Checking the buff first makes a repeated enter a no-op, so the enter callback runs
            // once per form.
            if (!NetworkServer.active || definition == null || body.HasBuff(definition.formBuff))
            {
                return;
            }

            body.AddBuff(definition.formBuff);

            definition.onServerEnter?.Invoke(body);
        }

        /// <summary>
        /// Ends the form. Gauge left over on a living body is cleared and
        /// reported to the leftover callback as a fraction of the maximum.
        /// </summary>
        public static void ServerExit(CharacterBody body)
        {
            FormDefinition definition = DefinitionOf(body);

            if (!NetworkServer.active || definition == null || !body.HasBuff(definition.formBuff))
            {
                return;
            }

            body.RemoveBuff(definition.formBuff);

            definition.onServerExit?.Invoke(body);

            FormGauge gauge = FormGauge.Of(body);

            // A dead body keeps its gauge; the 0.01 margin ignores float crumbs left by the drain.
            // For example gauge 40 of max 100 reports 0.4 and zeroes the gauge.
            if (gauge && gauge.value > 0.01f && body.healthComponent && body.healthComponent.alive)
            {
                float leftover = Mathf.Clamp01(gauge.value / definition.gaugeMax);

                gauge.value = 0f;

                definition.onServerLeftover?.Invoke(body, leftover);
            }
        }

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
        }

        private void Start()
        {
            definition = DefinitionOf(body);

            bodyMachine = EntityStateMachine.FindByCustomName(gameObject, "Body");
            weaponMachine = EntityStateMachine.FindByCustomName(gameObject, "Weapon");

            model = body.modelLocator ? body.modelLocator.modelTransform : null;

            if (model)
            {
                animator = model.GetComponent<Animator>();
                // The scale is captured once here, so the form scale always multiplies the base
                // scale and never compounds.
                modelScale = model.localScale;
            }
        }

        private void Update()
        {
            if (definition == null || !body)
            {
                return;
            }

            Refresh();

            // A phase change while shown brings that phase's skills, look and camera.
            if (shown && definition.Phase(body) != phase)
            {
                SwapSkills(false);
                UpdateCamera(false);
                Show(true);
                definition.onPhaseChanged?.Invoke(body, model, phase);
            }

            if (animator && definition.animatorParameter != null)
            {
                animator.SetFloat(definition.animatorParameter, AnimatorValue(shown));
            }

            if (body.hasEffectiveAuthority && KeyPressed())
            {
                if (shown)
                {
                    // Presses during the first 0.6 seconds of the form are ignored rather than
                    // queued.
                    if (Time.time - shownAt >= minimumFormAge)
                    {
                        RequestExit(body);
                    }
                }
                else if (CanEnter(body))
                {
                    RequestEnter(body);
                }
            }
        }

        /// <summary>
        /// The displayed state follows the buff, held on for the pending
        /// window after a reveal and held off for the window after a hide.
        /// </summary>
        private void Refresh()
        {
            if (definition == null || !body)
            {
                return;
            }

            bool buff = body.HasBuff(definition.formBuff);

            if (buff)
            {
                // Once the buff is here the reveal window has done its job; clearing it means a
                // later buff loss hides at once instead of waiting out the window.
                pendingUntil = -1f;
            }
            else
            {
                // Without the buff the hide window is no longer needed, so a new buff gained right
                // after shows without delay.
                leavingUntil = -1f;
            }

            // A reveal holds the form on until the buff arrives or the window ends; a hide holds
            // it off for its window even if the buff is still present. The buff clears only the
            // window that contradicts it, so a stale hide cannot stick once the buff drops.
            bool on = (buff || Time.time < pendingUntil) && Time.time >= leavingUntil;

            if (on != shown)
            {
                Show(on);
            }
        }

        /// <summary>
        /// Server side: drains the gauge while the form is active, mirrors it
        /// into the gauge buff, and lets bots enter the form in combat once
        /// the gauge is full.
        /// </summary>
        private void FixedUpdate()
        {
            if (!NetworkServer.active || definition == null || !body)
            {
                return;
            }

            FormGauge gauge = FormGauge.Of(body);

            if (!gauge)
            {
                return;
            }

            bool buff = body.HasBuff(definition.formBuff);

            if (buff)
            {
                // With the default 5 per second and a 0.02 s step, each tick removes 0.1; a full
                // gauge of 100 lasts 20 seconds.
                gauge.value = Mathf.Max(0f, gauge.value - definition.drainPerSecond * Time.fixedDeltaTime);

                if (gauge.value <= 0f)
                {
                    gauge.ranDry = true;
                    ServerExit(body);
                }
            }

            // Only whole points are mirrored into the buff, so 24.9 shows as 24 and does not yet
            // meet a threshold of 25.
            int fill = Mathf.FloorToInt(gauge.value);

            if (body.GetBuffCount(definition.gaugeBuff) != fill)
            {
                body.SetBuffCount(definition.gaugeBuff.buffIndex, fill);
            }

            // Bot self-cast: a full gauge summons during a fight.
            CharacterMaster master = body.master;

            // Bots need a completely full gauge, not just the enter threshold, and an enemy to
            // face.
            if (!buff && master && !master.playerCharacterMasterController
                && gauge.value >= definition.gaugeMax
                && !body.outOfCombat
                && body.hasEffectiveAuthority
                && CanEnter(body)
                && bodyMachine && bodyMachine.IsInMainState())
            {
                BaseAI ai = master.GetComponent<BaseAI>();

                if (ai && ai.currentEnemy != null && ai.currentEnemy.gameObject)
                {
                    RequestEnter(body);
                }
            }
        }

        private void Show(bool on)
        {
            shown = on;
            // The phase is taken as the form shows; the skills of that phase come off with it.
            if (on)
            {
                phase = definition.Phase(body);
            }
            // Resets on every change, so the minimum form age counts from the latest reveal.
            shownAt = Time.time;

            ChildLocator children = model ? model.GetComponent<ChildLocator>() : null;

            if (children)
            {
                string[] formSkin = definition.formSkinRenderers?.Invoke(body);

                foreach (string name in definition.formRenderers)
                {
                    SetActive(children, name, on && (formSkin == null || Array.IndexOf(formSkin, name) >= 0));
                }

                string[] skin = definition.skinRenderers?.Invoke(body);

                foreach (string name in definition.normalRenderers)
                {
                    // With no skin list every normal renderer comes back; otherwise only the ones
                    // the skin names.
                    bool used = skin == null || Array.IndexOf(skin, name) >= 0;

                    SetActive(children, name, !on && used);
                }
            }

            if (model)
            {
                model.localScale = on ? modelScale * definition.modelScale : modelScale;
            }

            if (animator && definition.animatorParameter != null)
            {
                animator.SetFloat(definition.animatorParameter, AnimatorValue(on));
            }

            SwapSkills(on);
            UpdateCamera(on);
            UpdateAura(on, children);

            definition.onVisuals?.Invoke(body, model, on);

            // Only the authoritative side drives state machines, so other clients leave them
            // alone.
            if (!on && body.hasEffectiveAuthority)
            {
                EndFormStates();
            }
        }

        private float AnimatorValue(bool on)
        {
            return !on ? 0f : definition.animatorValueOf != null ? definition.animatorValueOf(body) : 1f;
        }

        private static void SetActive(ChildLocator children, string name, bool active)
        {
            Transform child = children.FindChild(name);

            if (child)
            {
                child.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Overrides the four slots with the form's skills, parking the stock
        /// and recharge of each half while the other is shown.
        /// </summary>
        private void SwapSkills(bool on)
        {
            SkillLocator locator = body.skillLocator;

            if (!locator || overridden == on)
            {
                return;
            }

            overridden = on;

            GenericSkill[] slots = { locator.primary, locator.secondary, locator.utility, locator.special };
            SkillDef[] defs = definition.Skills(phase);

            for (int i = 0; i < slots.Length; i++)
            {
                GenericSkill slot = slots[i];
                SkillDef def = defs[i];

                if (!slot || !def)
                {
                    continue;
                }

                if (on)
                {
                    // The own half is saved before the override replaces the skill, and the form
                    // half restored after it, so each half reads and writes its own stock.
                    ownSkills[i] = Save(slot);

                    // The override is keyed to this component, so unsetting with the same source
                    // and priority removes only this one.
                    slot.SetSkillOverride(this, def, SkillOverridePriority.Contextual);

                    Restore(slot, formSkills[i]);
                }
                else
                {
                    formSkills[i] = Save(slot);

                    slot.UnsetSkillOverride(this, def, SkillOverridePriority.Contextual);

                    Restore(slot, ownSkills[i]);
                }
            }
        }

        /// <summary>
        /// Advances the recharge of the parked own skills in the given slots.
        /// False when the form's skills are not in place.
        /// </summary>
        public static bool RunSavedRecharge(CharacterBody body, float seconds, params int[] slots)
        {
            FormController controller = body ? body.GetComponent<FormController>() : null;

            if (!controller || !controller.overridden)
            {
                return false;
            }

            foreach (int index in slots)
            {
                if (index >= 0 && index < controller.ownSkills.Length && controller.ownSkills[index].saved)
                {
                    // Time credited here is added on top of the time Restore credits from the save
                    // timestamp.
                    controller.ownSkills[index].stopwatch += seconds;
                }
            }

            return true;
        }

        private static SkillState Save(GenericSkill skill)
        {
            return new SkillState
            {
                saved = true,
                def = skill.skillDef,
                stock = skill.stock,
                stopwatch = skill.rechargeStopwatch,
                time = Time.time,
            };
        }

        /// <summary>
        /// Restores a parked half, crediting the recharge time that passed
        /// while it was off the slot. A full stock resets the stopwatch.
        /// </summary>
        private static void Restore(GenericSkill skill, SkillState state)
        {
            if (!state.saved || state.def != skill.skillDef)
            {
                return;
            }

            int max = skill.maxStock;
            // Stock is capped in case the maximum shrank while parked.
            int stock = Mathf.Min(state.stock, max);
            float stopwatch = state.stopwatch + (Time.time - state.time);

            float interval = skill.finalRechargeInterval;
            int gain = Mathf.Max(1, skill.rechargeStock);

            if (interval > 0f)
            {
                // Each full interval adds rechargeStock, at least 1. For example stock 0 of 2,
                // interval 4, stopwatch 1 plus 9 seconds away gives 10: two charges, stock 2, and
                // the full stock then zeroes the stopwatch.
                while (stock < max && stopwatch >= interval)
                {
                    stopwatch -= interval;

                    stock = Mathf.Min(max, stock + gain);
                }
            }

            if (stock >= max)
            {
                stopwatch = 0f;
            }

            skill.stock = stock;
            skill.rechargeStopwatch = stopwatch;
        }

        /// <summary>
        /// Returns the Body and Weapon machines to their main states when they
        /// are running a form state.
        /// </summary>
        private void EndFormStates()
        {
            foreach (EntityStateMachine machine in new[] { bodyMachine, weaponMachine })
            {
                if (machine && machine.state is IFormState)
                {
                    machine.SetNextStateToMain();
                }
            }
        }

        private void UpdateCamera(bool on)
        {
            CameraTargetParams target = body.GetComponent<CameraTargetParams>();

            // A zero camera position means the form keeps the normal camera.
            if (!target || definition.cameraPosition == Vector3.zero)
            {
                return;
            }

            // Only the authoritative side adds the override, and only once while shown.
            if (on && !cameraOverridden && body.hasEffectiveAuthority && target.cameraParams)
            {
                CharacterCameraParamsData data = target.cameraParams.data;
                (Vector3 position, float pivot) = definition.cameraOf != null ? definition.cameraOf(body) : (definition.cameraPosition, definition.cameraPivotOffset);

                data.idealLocalCameraPos = position;
                data.pivotVerticalOffset = pivot;

                cameraHandle = target.AddParamsOverride(new CameraParamsOverrideRequest
                {
                    cameraParamsData = data,
                    priority = cameraBlend,
                },
                cameraBlend);

                cameraOverridden = true;
            }
            else if (!on && cameraOverridden)
            {
                target.RemoveParamsOverride(cameraHandle, cameraBlend);

                cameraOverridden = false;
            }
        }

        private void UpdateAura(bool on, ChildLocator children)
        {
            if (on && !aura && definition.auraPrefab)
            {
                Transform socket = children ? children.FindChild(definition.auraChild) : null;

                // Without the named child the aura is parented to the body object.
                aura = Instantiate(definition.auraPrefab, socket ? socket : transform);
                aura.transform.localPosition = Vector3.zero;
                aura.transform.localRotation = Quaternion.identity;
            }
            else if (!on && aura)
            {
                // Effects stop rather than vanish, so the embers drift out
                // instead of ending with the form.
                foreach (ParticleSystem system in aura.GetComponentsInChildren<ParticleSystem>())
                {
                    system.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }

                // One second lets the stopped particles fade before the object goes.
                Destroy(aura, 1f);
                aura = null;
            }
        }

        private bool KeyPressed()
        {
            if (definition.key == null)
            {
                return false;
            }

            CharacterMaster master = body.master;

            PlayerCharacterMasterController player = master ? master.playerCharacterMasterController : null;
            LocalUser user = player && player.networkUser ? player.networkUser.localUser : null;

            if (user == null)
            {
                return false;
            }

            if (!Config.GetKeyPressed(definition.key.Value) && !Config.DPadPressed(user, true))
            {
                return false;
            }

            // A focused UI element means the key is for the menu, not the form.
            if (user.eventSystem && user.eventSystem.currentSelectedGameObject)
            {
                return false;
            }

            return !PauseManager.PauseScreenIsOpen();
        }

        private void OnDestroy()
        {
            if (aura)
            {
                Destroy(aura);
            }

            // The override is removed with no blend because the body is going away.
            if (cameraOverridden)
            {
                CameraTargetParams target = body ? body.GetComponent<CameraTargetParams>() : null;

                if (target)
                {
                    target.RemoveParamsOverride(cameraHandle, 0f);
                }
            }
        }
    }
}
