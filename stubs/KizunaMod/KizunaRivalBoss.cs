// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public class KizunaRivalBoss : MonoBehaviour
    {
        public void SetGuard(float p0, Color p1) { }
        public bool changing;
        public int phase;
        public void PhaseTwo() { }
        public SerializableEntityStateType transitionState;
        public string phaseTwoSubtitleToken;
        public float longestChange;
        public string phaseTwoNameToken;
        public float phaseTwoHealth;
        public event Action<KizunaRivalBoss> onBeforeChange;
        public event Action<KizunaRivalBoss> onPhaseTwo;
        public event Action<KizunaRivalBoss> onPhaseThree;
        public int phaseCount;
        public SerializableEntityStateType transitionStateThree;
        public string phaseThreeSubtitleToken;
        public void SetRewardTable(ExplicitPickupDropTable p0) { }
        public float paceBoost;
    }
}
