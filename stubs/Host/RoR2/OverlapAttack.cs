// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public class OverlapAttack
    {
        public Vector3 forceVector;
        public bool Fire() { return default; }
        public OverlapAttack() { }
        public DamageTypeCombo damageType;
        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public float damage;
        public float procCoefficient;
        public GameObject hitEffectPrefab;
        public float pushAwayForce;
        public HitBoxGroup hitBoxGroup;
        public bool isCrit;
        public NetworkSoundEventIndex impactSound;
        public void ResetIgnoredHealthComponents() { }
        public bool Fire(List<HurtBox> p0) { return default; }
    }
}
