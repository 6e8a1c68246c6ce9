// Stand-in for the game (Risk of Rain 2): not the real code. The skills one slot can hold (the loadout's choices).

namespace RoR2.Skills
{
    public class SkillFamily : ScriptableObject
    {
        public Variant[] variants = Array.Empty<Variant>();
        public uint defaultVariantIndex;

        public SkillDef defaultSkillDef => defaultVariantIndex < variants.Length ? variants[defaultVariantIndex].skillDef : null;

        public struct Variant
        {
            public UnlockableDef unlockableDef;
            public SkillDef skillDef;
        }
    }
}
