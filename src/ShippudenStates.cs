/*
 * Registers each entity state type the survivor and its clones use with the mod's content, grouped
 * by skill. A state class missing from this list is not registered by this method.
 */
using NarutoShippudenMod.Modules;
using NarutoShippudenMod.Survivors.NarutoShippuden.Clones;
using NarutoShippudenMod.Survivors.NarutoShippuden.SkillStates;
using RoR2;

namespace NarutoShippudenMod.Survivors.NarutoShippuden
{
    public static class ShippudenStates
    {
        public static void Init()
        {
            Content.AddEntityState(typeof(ShippudenMain));
            Content.AddEntityState(typeof(NarutoIntro));

            Content.AddEntityState(typeof(ShippudenPrimary));
            Content.AddEntityState(typeof(UzumakiCombo));

            Content.AddEntityState(typeof(AirUzumaki));
            Content.AddEntityState(typeof(DiveKick));

            Content.AddEntityState(typeof(RasenganForm));
            Content.AddEntityState(typeof(RasenganDash));

            Content.AddEntityState(typeof(FumaShuriken));

            Content.AddEntityState(typeof(RasenShurikenForm));
            Content.AddEntityState(typeof(RasenShurikenDash));

            Content.AddEntityState(typeof(UzumakiRendan));
            Content.AddEntityState(typeof(TalkNoJutsu));

            // The clone states are registered here alongside Naruto's own, since clone behavior
            // runs through entity states as well.
            Content.AddEntityState(typeof(CloneAppear));
            Content.AddEntityState(typeof(CloneVanish));
            Content.AddEntityState(typeof(CloneRasengan));
            Content.AddEntityState(typeof(CloneArrive));
            Content.AddEntityState(typeof(CloneFinisher));
        }
    }
}
