// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2.CharacterAI
{
    public class BaseAI : MonoBehaviour
    {
        public Target currentEnemy;
        public float aimVectorDampTime;
        public float aimVectorMaxSpeed;
        public bool neverRetaliateFriendlies;
        public float enemyAttention;
        public float enemyAttentionDuration;
        public bool fullVision;
        public Target leader;
        public class Target
        {
            public GameObject gameObject { get; set; }
            public HurtBox bestHurtBox { get; set; }
        }
    }
}
