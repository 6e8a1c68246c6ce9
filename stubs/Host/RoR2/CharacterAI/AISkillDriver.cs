// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2.CharacterAI
{
    public class AISkillDriver : MonoBehaviour
    {
        public string customName;
        public float minDistance;
        public SkillSlot skillSlot;
        public bool requireSkillReady;
        public float maxDistance;
        public TargetType moveTargetType;
        public MovementType movementType;
        public AimType aimType;
        public float moveInputScale;
        public bool activationRequiresTargetLoS;
        public SkillDef requiredSkill;
        public bool shouldSprint;
        public bool activationRequiresAimTargetLoS;
        public bool activationRequiresAimConfirmation;
        public ButtonPressType buttonPressType;
        public bool selectionRequiresTargetLoS;
        public bool selectionRequiresOnGround;
        public bool selectionRequiresAimTarget;
        public int maxTimesSelected;
        public enum TargetType
        {
            CurrentEnemy,
            CurrentLeader,
        }
        public enum MovementType
        {
            ChaseMoveTarget,
            Stop,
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
    }
}
