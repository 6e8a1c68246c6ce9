// Stand-in for the game (Risk of Rain 2): not the real code; it holds only the members this plug-in calls.

namespace RoR2
{
    public struct HurtBoxReference
    {
        public HurtBox ResolveHurtBox() { return default; }
        public static HurtBoxReference FromHurtBox(HurtBox p0) { return default; }
        public void Write(NetworkWriter p0) { }
        public void Read(NetworkReader p0) { }
    }
}
