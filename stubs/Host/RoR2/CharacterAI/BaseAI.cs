// Stand-in for the game (Risk of Rain 2): not the real code. A master's AI: each fixed frame it keeps an enemy
// (the nearest one in sight, or whom it was pointed at while its attention lasts) and a leader (its owner's
// body), picks the first of its skill drivers whose conditions hold, and writes the body's input from it.

namespace RoR2.CharacterAI
{
    // Before the bodies' states, so they read this frame's input.
    [DefaultExecutionOrder(-100)]
    public class BaseAI : MonoBehaviour
    {
        // A driver is kept this long before the drivers are looked through again.
        const float driverUpdateInterval = 0.2f;
        // How close the aim must be to the target for a driver that wants its aim confirmed.
        const float aimConfirmAngle = 10f;

        public class Target
        {
            public GameObject gameObject { get; set; }
            public HurtBox bestHurtBox { get; set; }

            public CharacterBody characterBody => gameObject ? gameObject.GetComponent<CharacterBody>() : null;

            public Vector3 GetBullseyePosition()
            {
                if (bestHurtBox)
                {
                    return bestHurtBox.transform.position;
                }
                CharacterBody body = characterBody;
                return body ? body.corePosition : gameObject.transform.position;
            }
        }

        public Target currentEnemy;
        public Target leader;
        public bool fullVision;
        public bool neverRetaliateFriendlies;
        public float enemyAttention;
        public float enemyAttentionDuration = 5f;
        // The aim turns toward where it is wanted at most this fast (degrees a second); the damp time is kept only.
        public float aimVectorMaxSpeed = 360f;
        public float aimVectorDampTime = 0.1f;

        AISkillDriver selectedDriver;
        float driverTimer;

        public CharacterMaster master => GetComponent<CharacterMaster>();
        public CharacterBody body => master ? master.GetBody() : null;
        public AISkillDriver[] skillDrivers => GetComponents<AISkillDriver>();

        void Awake()
        {
            currentEnemy = new Target();
            leader = new Target();
        }

        void FixedUpdate()
        {
            CharacterBody self = body;
            InputBankTest bank = self ? self.GetComponent<InputBankTest>() : null;
            if (!bank)
            {
                return;
            }
            float dt = Time.fixedDeltaTime;
            UpdateTargets(self, dt);

            driverTimer -= dt;
            if (driverTimer <= 0f)
            {
                AISkillDriver picked = PickDriver(self);
                if (picked && picked != selectedDriver)
                {
                    picked.timesSelected++;
                }
                selectedDriver = picked;
                driverTimer = driverUpdateInterval;
            }
            Drive(self, bank, selectedDriver, dt);
        }

        void OnDisable()
        {
            // Hands off the keys.
            CharacterBody self = body;
            InputBankTest bank = self ? self.GetComponent<InputBankTest>() : null;
            if (bank)
            {
                Push(bank, Vector3.zero, SkillSlot.None, false);
            }
            selectedDriver = null;
        }

        void UpdateTargets(CharacterBody self, float dt)
        {
            if (enemyAttention > 0f)
            {
                enemyAttention -= dt;
            }
            bool kept = Alive(currentEnemy);
            if (!kept || enemyAttention <= 0f)
            {
                CharacterBody found = NearestEnemy(self);
                if (found)
                {
                    if (found.gameObject != currentEnemy.gameObject)
                    {
                        currentEnemy.gameObject = found.gameObject;
                        currentEnemy.bestHurtBox = found.mainHurtBox;
                    }
                    enemyAttention = enemyAttentionDuration;
                }
                else if (!kept)
                {
                    currentEnemy.gameObject = null;
                    currentEnemy.bestHurtBox = null;
                }
            }

            // Without a living leader, the owner's body leads.
            if (!Alive(leader))
            {
                CharacterMaster owner = master.minionOwnership ? master.minionOwnership.ownerMaster : null;
                CharacterBody ownerBody = owner ? owner.GetBody() : null;
                leader.gameObject = ownerBody ? ownerBody.gameObject : null;
                leader.bestHurtBox = ownerBody ? ownerBody.mainHurtBox : null;
            }
        }

        CharacterBody NearestEnemy(CharacterBody self)
        {
            TeamIndex team = Team(self);
            CharacterBody best = null;
            float bestDistance = float.PositiveInfinity;
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                if (!other || other == self || !other.healthComponent || !other.healthComponent.alive)
                {
                    continue;
                }
                if (!TeamManager.IsTeamEnemy(team, Team(other)))
                {
                    continue;
                }
                float distance = (other.corePosition - self.corePosition).sqrMagnitude;
                if (distance < bestDistance && (fullVision || InSight(self, other.corePosition)))
                {
                    best = other;
                    bestDistance = distance;
                }
            }
            return best;
        }

        static TeamIndex Team(CharacterBody body)
        {
            return body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;
        }

        static bool Alive(Target target)
        {
            GameObject targetObject = target?.gameObject;
            if (!targetObject)
            {
                return false;
            }
            CharacterBody targetBody = targetObject.GetComponent<CharacterBody>();
            return !targetBody || !targetBody.healthComponent || targetBody.healthComponent.alive;
        }

        static bool InSight(CharacterBody self, Vector3 point)
        {
            return !Physics.Linecast(self.corePosition, point, LayerIndex.world.mask, QueryTriggerInteraction.Ignore);
        }

        Target TargetOf(AISkillDriver driver)
        {
            return driver.moveTargetType == AISkillDriver.TargetType.CurrentLeader ? leader : currentEnemy;
        }

        AISkillDriver PickDriver(CharacterBody self)
        {
            foreach (AISkillDriver driver in skillDrivers)
            {
                if (driver.enabled && DriverHolds(self, driver))
                {
                    return driver;
                }
            }
            return null;
        }

        bool DriverHolds(CharacterBody self, AISkillDriver driver)
        {
            if (driver.skillSlot != SkillSlot.None)
            {
                GenericSkill skill = self.skillLocator ? self.skillLocator.GetSkill(driver.skillSlot) : null;
                if (!skill)
                {
                    return false;
                }
                if (driver.requiredSkill && skill.skillDef != driver.requiredSkill)
                {
                    return false;
                }
                if (driver.requireSkillReady && !skill.IsReady())
                {
                    return false;
                }
            }
            if (driver.maxTimesSelected >= 0 && driver.timesSelected >= driver.maxTimesSelected && driver != selectedDriver)
            {
                return false;
            }
            Target target = TargetOf(driver);
            if (!Alive(target))
            {
                return false;
            }
            Vector3 at = target.GetBullseyePosition();
            float distance = (at - self.corePosition).magnitude;
            if (distance < driver.minDistance || distance > driver.maxDistance)
            {
                return false;
            }
            if (driver.selectionRequiresTargetLoS && !InSight(self, at))
            {
                return false;
            }
            if (driver.selectionRequiresOnGround && !(self.characterMotor && self.characterMotor.isGrounded))
            {
                return false;
            }
            if (driver.selectionRequiresAimTarget && !Alive(currentEnemy))
            {
                return false;
            }
            return true;
        }

        void Drive(CharacterBody self, InputBankTest bank, AISkillDriver driver, float dt)
        {
            if (!driver || !Alive(TargetOf(driver)))
            {
                Push(bank, Vector3.zero, SkillSlot.None, false);
                return;
            }
            Vector3 at = TargetOf(driver).GetBullseyePosition();
            Vector3 toward = at - self.corePosition;
            toward.y = 0f;

            // Movement heads straight at the target across the ground plane with no pathfinding,
            // unlike the game's AI, which follows its navigation graph toward the target.
            Vector3 move = Vector3.zero;
            if (driver.movementType == AISkillDriver.MovementType.ChaseMoveTarget && toward.sqrMagnitude > 0.01f)
            {
                move = toward.normalized * driver.moveInputScale;
            }

            Vector3 wantedAim = bank.aimDirection;
            if (driver.aimType == AISkillDriver.AimType.AtMoveTarget)
            {
                wantedAim = at - bank.aimOrigin;
            }
            else if (move.sqrMagnitude > 0f)
            {
                wantedAim = move;
            }
            if (wantedAim.sqrMagnitude > 1e-6f)
            {
                bank.aimDirection = Vector3.RotateTowards(bank.aimDirection, wantedAim.normalized, aimVectorMaxSpeed * Mathf.Deg2Rad * dt, 0f);
            }

            bool press = driver.skillSlot != SkillSlot.None;
            if (press && (driver.activationRequiresTargetLoS || driver.activationRequiresAimTargetLoS) && !InSight(self, at))
            {
                press = false;
            }
            if (press && driver.activationRequiresAimConfirmation && Vector3.Angle(bank.aimDirection, wantedAim) > aimConfirmAngle)
            {
                press = false;
            }
            Push(bank, move, driver.skillSlot, press, driver.shouldSprint);
        }

        static void Push(InputBankTest bank, Vector3 move, SkillSlot slot, bool press, bool sprint = false)
        {
            bank.moveVector = move;
            bank.skill1.PushState(press && slot == SkillSlot.Primary);
            bank.skill2.PushState(press && slot == SkillSlot.Secondary);
            bank.skill3.PushState(press && slot == SkillSlot.Utility);
            bank.skill4.PushState(press && slot == SkillSlot.Special);
            // Jump is always released in this stub, while the game's AI presses it when its
            // navigation path calls for a jump.
            bank.jump.PushState(false);
            bank.sprint.PushState(sprint);
        }
    }
}
