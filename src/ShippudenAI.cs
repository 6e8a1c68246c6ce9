/*
 * Builds AI master prefabs for the survivor and for its clones by adding skill drivers to a blank
 * master. Each driver sets a distance band and which skill to use in it; drivers are added in
 * priority order, with a final chase that catches any distance. Init also keeps the Chakra Roar
 * driver in a static field, so SetFormSpecial can later give it a required skill. The clone master
 * uses only the combo, chases enemies within 60 and otherwise returns to or waits by its leader.
 */
using NarutoShippudenMod.Modules;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Skills;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    // AI masters for the survivor and its clones. Drivers are tried in order: Special, Utility, Secondary, Primary, then chase.
    public static class ShippudenAI
    {
        public static void Init(GameObject bodyPrefab, string masterName)
        {
            GameObject master = Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);
            BaseAI ai = master.GetComponent<BaseAI>();
            // A short damp time and 360 degrees per second let the aim turn fully within one
            // second.
            ai.aimVectorDampTime = 0.1f;
            ai.aimVectorMaxSpeed = 360f;

            // Added first, so it is tried first: 0 to 10 away, no line of sight needed, skill must
            // be ready. It has no required skill until SetFormSpecial sets one.
            formSpecialDriver = AddDriver(master, "Use Special Chakra Roar", SkillSlot.Special, 0f, 10f, false, true);

            AISkillDriver rasenShuriken = AddDriver(master, "Use Special Rasen-Shuriken", SkillSlot.Special, 0f, 20f, true, true);
            SkillLocator locator = bodyPrefab.GetComponent<SkillLocator>();
            SkillFamily special = locator && locator.special ? locator.special.skillFamily : null;
            // Ties this driver to variant 0 of the special family; with no locator, special slot
            // or variants it keeps no required skill.
            if (special && special.variants.Length > 0) rasenShuriken.requiredSkill = special.variants[0].skillDef;

            // Its minimum of 12 leaves closer targets to Rasengan (3 to 14) and the combo (0 to
            // 5).
            AddDriver(master, "Use Utility Fuma Shuriken", SkillSlot.Utility, 12f, 40f, true, true);
            AddDriver(master, "Use Secondary Rasengan", SkillSlot.Secondary, 3f, 14f, true, true);
            AddDriver(master, "Use Primary Uzumaki Combo", SkillSlot.Primary, 0f, 5f, false, false);
            // An unbounded chase, so a target at any distance that no driver above accepts is
            // still pursued.
            AddChase(master, float.PositiveInfinity);
        }

        // Sets the skill the Chakra Roar driver requires.
        public static void SetFormSpecial(RoR2.Skills.SkillDef roar)
        {
            // Does nothing before Init has run; afterwards it updates only the driver from the
            // latest Init call.
            if (formSpecialDriver) formSpecialDriver.requiredSkill = roar;
        }
        static AISkillDriver formSpecialDriver;

        // Clones only use the combo, chase nearby enemies and otherwise stay with their leader.
        public static GameObject CreateCloneMaster(GameObject cloneBodyPrefab, string masterName)
        {
            GameObject master = Prefabs.CreateBlankMasterPrefab(cloneBodyPrefab, masterName);
            // The clone master is removed when its body dies.
            master.GetComponent<CharacterMaster>().destroyOnBodyDeath = true;
            BaseAI ai = master.GetComponent<BaseAI>();
            ai.aimVectorDampTime = 0.1f;
            ai.aimVectorMaxSpeed = 360f;
            ai.neverRetaliateFriendlies = true;

            // Reaches 4 instead of the survivor's 5; the combo driver needs neither line of sight
            // nor a ready skill.
            AddDriver(master, "Use Primary Uzumaki Combo", SkillSlot.Primary, 0f, 4f, false, false);

            // Runs for enemies 12 to 60 away; enemies beyond 60 match no chase driver and fall to
            // the leader drivers.
            AISkillDriver chaseFar = AddChase(master, 60f);
            chaseFar.customName = "Chase Far";
            chaseFar.minDistance = 12f;
            chaseFar.shouldSprint = true;
            // Covers 0 to 12 with no sprint, below the far chase band.
            AddChase(master, 12f);

            AISkillDriver toLeader = master.AddComponent<AISkillDriver>();
            toLeader.customName = "Return To Leader";
            toLeader.skillSlot = SkillSlot.None;
            toLeader.requireSkillReady = false;
            // Beyond 6 from the leader the clone sprints back; within 6 the idle driver below
            // stops it.
            toLeader.minDistance = 6f;
            toLeader.maxDistance = float.PositiveInfinity;
            toLeader.moveTargetType = AISkillDriver.TargetType.CurrentLeader;
            toLeader.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            toLeader.aimType = AISkillDriver.AimType.MoveDirection;
            toLeader.shouldSprint = true;
            toLeader.moveInputScale = 1f;

            AISkillDriver idle = master.AddComponent<AISkillDriver>();
            idle.customName = "Idle By Leader";
            idle.skillSlot = SkillSlot.None;
            idle.requireSkillReady = false;
            idle.minDistance = 0f;
            idle.maxDistance = 6f;
            idle.moveTargetType = AISkillDriver.TargetType.CurrentLeader;
            idle.movementType = AISkillDriver.MovementType.Stop;
            idle.aimType = AISkillDriver.AimType.MoveDirection;
            idle.moveInputScale = 1f;
            return master;
        }

        /// <summary>
        /// Line of sight, when asked for, is needed both to choose the driver and to fire. Every
        /// slot except Primary also waits for the aim to line up, and -1 lets the driver be
        /// selected without a limit.
        /// </summary>
        static AISkillDriver AddDriver(GameObject master, string name, SkillSlot slot, float minDistance, float maxDistance, bool requireLineOfSight, bool requireSkillReady = true)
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
            driver.maxTimesSelected = -1;
            driver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            driver.activationRequiresTargetLoS = requireLineOfSight;
            driver.activationRequiresAimTargetLoS = false;
            driver.activationRequiresAimConfirmation = slot != SkillSlot.Primary;
            driver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            driver.moveInputScale = 1f;
            driver.aimType = AISkillDriver.AimType.AtMoveTarget;
            driver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
            return driver;
        }

        /// <summary>
        /// A movement-only driver: no skill, no line-of-sight or aim checks, chasing the current
        /// enemy up to maxDistance.
        /// </summary>
        static AISkillDriver AddChase(GameObject master, float maxDistance = float.PositiveInfinity)
        {
            AISkillDriver driver = master.AddComponent<AISkillDriver>();
            driver.customName = "Chase";
            driver.skillSlot = SkillSlot.None;
            driver.requireSkillReady = false;
            driver.minDistance = 0f;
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
}
