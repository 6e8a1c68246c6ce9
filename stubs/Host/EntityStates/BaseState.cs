// Stand-in for the game (Risk of Rain 2): not the real code. A state of a body: its stats taken on entering,
// its aim, the ground under it and the model's hit box groups.

namespace EntityStates
{
    public class BaseState : EntityState
    {
        public float damageStat;
        public float attackSpeedStat;
        public float critStat;
        public float moveSpeedStat;

        public bool isGrounded => characterMotor && characterMotor.isGrounded;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody body = characterBody;
            if (body)
            {
                damageStat = body.damage;
                attackSpeedStat = body.attackSpeed;
                critStat = body.crit;
                moveSpeedStat = body.moveSpeed;
            }
        }

        public virtual bool RollCrit()
        {
            CharacterBody body = characterBody;
            return body && Util.CheckRoll(critStat, body.master);
        }

        public virtual Ray GetAimRay()
        {
            InputBankTest bank = inputBank;
            if (bank)
            {
                return bank.GetAimRay();
            }
            return new Ray(transform.position, transform.forward);
        }

        // The body faces its aim for this long; snapping turns it at once.
        public virtual void StartAimMode(float duration, bool snap)
        {
            CharacterDirection direction = characterDirection;
            if (direction)
            {
                direction.AimFor(duration, snap);
            }
        }

        public void StartAimMode(float duration)
        {
            StartAimMode(duration, false);
        }

        // Kicks the camera; there is no camera here.
        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
        {
        }

        public HitBoxGroup FindHitBoxGroup(string groupName)
        {
            Transform model = GetModelTransform();
            if (!model)
            {
                return null;
            }
            foreach (HitBoxGroup group in model.GetComponents<HitBoxGroup>())
            {
                if (group.groupName == groupName)
                {
                    return group;
                }
            }
            return null;
        }
    }
}
