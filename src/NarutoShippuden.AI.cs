/*
 * Builds the AI master prefabs for the survivor and for its clones by stacking AISkillDriver
 * components on a blank master. The order of the AddComponent calls is the order in which the
 * drivers are tried. Init gives the main master one driver per skill plus a catch-all chase, and
 * keeps the roar driver in a static field so SetFormSpecial can bind it to a skill later.
 * CreateCloneMaster builds a clone master that attacks close enemies, chases within 60 units and
 * otherwise regroups on its leader. AddDriver and AddChase hold the driver settings that both
 * masters share.
 */
using HG;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Skills;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenAI
    {
        /// <summary>
        /// Only the driver from the latest Init call is kept here; SetFormSpecial edits that one
        /// and does nothing if Init has not run yet.
        /// </summary>
        private static AISkillDriver formSpecialDriver;

        public static void Init(GameObject bodyPrefab, string masterName)
        {
            GameObject master = Modules.Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);
            BaseAI baseAI = master.GetComponent<BaseAI>();
            // A short damp time and a high maximum speed let the aim vector turn quickly toward
            // new targets.
            baseAI.aimVectorDampTime = 0.1f;
            baseAI.aimVectorMaxSpeed = 360f;

            // one driver per skill, added in priority order so specials are tried before primaries

            formSpecialDriver = AddDriver(master, "Use Special Chakra Roar", SkillSlot.Special, 0, 10, false);

            // This driver is tried only after the roar driver fails, so within 10 units the roar
            // wins whenever it can fire; this one reaches out to 20 units and needs line of sight.
            AISkillDriver rasenDriver = AddDriver(master, "Use Special Rasen-Shuriken", SkillSlot.Special, 0, 20, true);
            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();
            // This is null when the body has no SkillLocator or no special slot; Unity's object
            // checks stop the conditional before anything is dereferenced.
            SkillFamily specialFamily = skillLocator && skillLocator.special ? skillLocator.special.skillFamily : null;
            // Binding to variant 0 means the driver fires only when the first listed special is
            // equipped; with an empty family it stays unbound.
            if (specialFamily && specialFamily.variants.Length > 0)
                rasenDriver.requiredSkill = specialFamily.variants[0].skillDef;

            AddDriver(master, "Use Utility Fuma Shuriken", SkillSlot.Utility, 12, 40, true);
            AddDriver(master, "Use Secondary Rasengan", SkillSlot.Secondary, 3, 14, true);
            // This is the last skill driver before the chase; with requireSkillReady false it
            // holds primary at 0–5 units even while the skill is not ready.
            AddDriver(master, "Use Primary Uzumaki Combo", SkillSlot.Primary, 0, 5, false, false);
            // An unbounded chase catches every distance the skill drivers reject, so the AI keeps
            // closing in on its enemy.
            AddChase(master);
        }

        /// <summary>
        /// Restricts the roar driver to the given skill; passing null removes the restriction
        /// again.
        /// </summary>
        public static void SetFormSpecial(SkillDef roar)
        {
            if (formSpecialDriver) formSpecialDriver.requiredSkill = roar;
        }

        public static GameObject CreateCloneMaster(GameObject cloneBodyPrefab, string masterName)
        {
            GameObject master = Modules.Prefabs.CreateBlankMasterPrefab(cloneBodyPrefab, masterName);
            // The master is removed once its clone body dies, so a dead clone leaves no master
            // behind.
            master.GetComponent<CharacterMaster>().destroyOnBodyDeath = true;
            BaseAI baseAI = master.GetComponent<BaseAI>();
            baseAI.aimVectorDampTime = 0.1f;
            baseAI.aimVectorMaxSpeed = 360f;
            baseAI.neverRetaliateFriendlies = true;

            // clones fight nearby enemies, otherwise return to their leader and wait there
            AddDriver(master, "Use Primary Uzumaki Combo", SkillSlot.Primary, 0, 4, false, false);

            // For an enemy 30 units away, the primary (0–4) fails, so this 12–60 driver is chosen
            // and sprints; at 8 units the later 0–12 chase takes over without sprinting.
            AISkillDriver chaseFar = AddChase(master, 60);
            chaseFar.customName = "Chase Far";
            chaseFar.minDistance = 12;
            chaseFar.shouldSprint = true;

            AddChase(master, 12);

            // Distances here are measured to the leader, not the enemy; this driver is reached
            // when the enemy drivers fail, for example with no enemy within 60 units, and the
            // leader is over 6 units away.
            AISkillDriver returnDriver = master.AddComponent<AISkillDriver>();
            returnDriver.customName = "Return To Leader";
            returnDriver.skillSlot = SkillSlot.None;
            returnDriver.requireSkillReady = false;
            returnDriver.minDistance = 6;
            returnDriver.maxDistance = Mathf.Infinity;
            returnDriver.moveTargetType = AISkillDriver.TargetType.CurrentLeader;
            returnDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            returnDriver.aimType = AISkillDriver.AimType.MoveDirection;
            returnDriver.shouldSprint = true;
            returnDriver.moveInputScale = 1f;

            // This covers the 0–6 band that the return driver leaves out, so a clone standing
            // beside its leader stops in place.
            AISkillDriver idleDriver = master.AddComponent<AISkillDriver>();
            idleDriver.customName = "Idle By Leader";
            idleDriver.skillSlot = SkillSlot.None;
            idleDriver.requireSkillReady = false;
            idleDriver.minDistance = 0;
            idleDriver.maxDistance = 6;
            idleDriver.moveTargetType = AISkillDriver.TargetType.CurrentLeader;
            idleDriver.movementType = AISkillDriver.MovementType.Stop;
            idleDriver.aimType = AISkillDriver.AimType.MoveDirection;
            idleDriver.moveInputScale = 1f;

            return master;
        }

        /// <summary>
        /// Every skill driver targets the current enemy, chases it and aims at it while holding the
        /// button; one line-of-sight flag gates both selection and activation.
        /// </summary>
        private static AISkillDriver AddDriver(GameObject master, string name, SkillSlot slot, float minDistance, float maxDistance, bool requireLineOfSight, bool requireSkillReady = true)
        {
            AISkillDriver driver = master.AddComponent<AISkillDriver>();
            driver.customName = name;
            driver.skillSlot = slot;
            driver.requireSkillReady = requireSkillReady;
            driver.minDistance = minDistance;
            driver.maxDistance = maxDistance;
            driver.selectionRequiresTargetLoS = requireLineOfSight;
            driver.selectionRequiresOnGround = false;
            driver.selectionRequiresAimTarget = false;
            // -1 puts no cap on how often the driver can be selected.
            driver.maxTimesSelected = -1;
            driver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            driver.activationRequiresTargetLoS = requireLineOfSight;
            driver.activationRequiresAimTargetLoS = false;
            // Non-primary skills wait for aim confirmation before firing; the primary fires
            // without it.
            driver.activationRequiresAimConfirmation = slot != SkillSlot.Primary;
            driver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            driver.moveInputScale = 1f;
            driver.aimType = AISkillDriver.AimType.AtMoveTarget;
            driver.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            return driver;
        }

        /// <summary>
        /// A movement-only driver with no skill slot or readiness check; maxDistance defaults to
        /// infinity, which gives an unbounded chase.
        /// </summary>
        private static AISkillDriver AddChase(GameObject master, float maxDistance = Mathf.Infinity)
        {
            AISkillDriver driver = master.AddComponent<AISkillDriver>();
            driver.customName = "Chase";
            driver.skillSlot = SkillSlot.None;
            driver.requireSkillReady = false;
            driver.minDistance = 0;
            driver.maxDistance = maxDistance;
            driver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            driver.activationRequiresTargetLoS = false;
            driver.activationRequiresAimTargetLoS = false;
            driver.activationRequiresAimConfirmation = false;
            driver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            driver.moveInputScale = 1f;
            driver.aimType = AISkillDriver.AimType.AtMoveTarget;
            driver.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            return driver;
        }
    }
} // namespace NarutoShippudenMod.Survivors.NarutoShippuden
