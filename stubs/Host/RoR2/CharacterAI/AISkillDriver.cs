// Stand-in for the game (Risk of Rain 2): not the real code. One rule of a master's AI: when it holds (skill
// ready, target at a distance, in sight...), how to move, aim and which skill button to press.

namespace RoR2.CharacterAI
{
    public class AISkillDriver : MonoBehaviour
    {
        public enum TargetType
        {
            CurrentEnemy,
            CurrentLeader,
        }

        public enum MovementType
        {
            Stop,
            ChaseMoveTarget,
        }

        public enum AimType
        {
            AtMoveTarget,
            MoveDirection,
        }

        public enum ButtonPressType
        {
            Hold,
        }

        public string customName;

        // The skill this rule presses; None for a rule that only moves.
        public SkillSlot skillSlot = SkillSlot.None;
        public SkillDef requiredSkill;
        public bool requireSkillReady;

        // The distance to the move target this rule is for.
        public TargetType moveTargetType;
        public float minDistance;
        public float maxDistance = float.PositiveInfinity;
        public bool selectionRequiresTargetLoS;
        public bool selectionRequiresOnGround;
        public bool selectionRequiresAimTarget;
        // How often the rule may be picked; below zero without end.
        public int maxTimesSelected = -1;

        public MovementType movementType;
        public float moveInputScale = 1f;
        public AimType aimType;
        public bool shouldSprint;

        public bool activationRequiresTargetLoS;
        public bool activationRequiresAimTargetLoS;
        public bool activationRequiresAimConfirmation;
        public ButtonPressType buttonPressType;

        internal int timesSelected;
    }
}
