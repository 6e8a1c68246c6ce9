// Stand-in for the game (Risk of Rain 2): not the real code. The main state of a body: each fixed frame it
// reads the input bank, moves and turns the body, sprints, jumps and executes the skills on their buttons.

namespace EntityStates
{
    public class GenericCharacterMain : BaseCharacterMain
    {
        bool skill1InputReceived;
        bool skill2InputReceived;
        bool skill3InputReceived;
        bool skill4InputReceived;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            GatherInputs();
            HandleMovements();
            PerformInputs();
        }

        public virtual void GatherInputs()
        {
            InputBankTest bank = inputBank;
            if (!bank)
            {
                return;
            }
            moveVector = bank.moveVector;
            aimDirection = bank.aimDirection;
            jumpInputReceived = bank.jump.justPressed;
            sprintInputReceived |= bank.sprint.down;
            skill1InputReceived = bank.skill1.down;
            skill2InputReceived = bank.skill2.down;
            skill3InputReceived = bank.skill3.down;
            skill4InputReceived = bank.skill4.down;
        }

        void HandleMovements()
        {
            CharacterBody body = characterBody;
            if (hasCharacterMotor)
            {
                characterMotor.moveDirection = moveVector;
            }
            if (hasCharacterDirection)
            {
                // Aiming, the body faces its aim; otherwise the way it walks.
                Vector3 face = moveVector;
                if (body && body.shouldAim)
                {
                    face = aimDirection;
                    face.y = 0f;
                }
                characterDirection.moveVector = face;
            }
            // Standing still ends a sprint.
            if (body && body.isSprinting && moveVector.sqrMagnitude < 0.01f)
            {
                body.isSprinting = false;
            }
            ProcessJump();
        }

        public virtual void ProcessJump()
        {
            CharacterBody body = characterBody;
            if (!jumpInputReceived || !hasCharacterMotor || !body)
            {
                return;
            }
            jumpInputReceived = false;
            CharacterMotor motor = characterMotor;
            if (motor.jumpCount >= body.maxJumpCount)
            {
                return;
            }
            Vector3 velocity = motor.velocity;
            if (!motor.isGrounded)
            {
                // A jump in the air takes the way the keys point.
                Vector3 along = moveVector * body.moveSpeed;
                velocity.x = along.x;
                velocity.z = along.z;
            }
            velocity.y = body.jumpPower;
            motor.velocity = velocity;
            motor.Motor.ForceUnground();
            motor.jumpCount++;
        }

        void PerformInputs()
        {
            CharacterBody body = characterBody;
            if (sprintInputReceived)
            {
                sprintInputReceived = false;
                if (body && moveVector.sqrMagnitude >= 0.01f)
                {
                    body.isSprinting = true;
                }
            }
            SkillLocator skills = skillLocator;
            InputBankTest bank = inputBank;
            if (!skills || !bank)
            {
                return;
            }
            HandleSkill(skills.primary, ref bank.skill1, skill1InputReceived);
            HandleSkill(skills.secondary, ref bank.skill2, skill2InputReceived);
            HandleSkill(skills.utility, ref bank.skill3, skill3InputReceived);
            HandleSkill(skills.special, ref bank.skill4, skill4InputReceived);
        }

        // A held button executes its skill when it is ready; a skill that wants a fresh press takes it once.
        static void HandleSkill(GenericSkill skill, ref InputBankTest.ButtonState button, bool received)
        {
            if (!received || !skill)
            {
                return;
            }
            if (skill.mustKeyPress && button.hasPressBeenClaimed)
            {
                return;
            }
            if (skill.ExecuteIfReady())
            {
                button.hasPressBeenClaimed = true;
            }
        }
    }
}
