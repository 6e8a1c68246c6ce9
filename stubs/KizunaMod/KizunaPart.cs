// Replacement of the KizunaMod bond framework, written from its callers in this plug-in.

namespace KizunaMod
{
    public class KizunaPart : BaseSkillState
    {
        public KizunaCombo combo;
        public Vector3 target;
        public bool Passed(string p0) { return default; }
        public Vector3 forward;
        public BlastAttack FinalBlast(DamageTypeCombo p0) { return default; }
        public Vector3 Appear(Vector3 p0) { return default; }
        public void Face(Vector3 p0) { }
        public void Track(Vector3 p0, float p1) { }
        public Vector3 Frame(float p0, float p1, float p2) { return default; }
        public void Hold() { }
        public void SetHidden(bool p0) { }
        public void MoveToward(Vector3 p0, float p1) { }
        public Vector3 Arc(Vector3 p0, Vector3 p1, float p2, float p3) { return default; }
        public Vector3 Frame(float p0, float p1, int p2) { return default; }
        public Vector3 right;
        public Vector3 Frame(float p0, float p1) { return default; }
        public Transform PartnerChild(string p0) { return default; }
        public Vector3 PartnerCore(Vector3 p0) { return default; }
    }
}
