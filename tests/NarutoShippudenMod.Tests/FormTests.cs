using System.Linq;
using NarutoShippudenMod.Forms;
using NarutoShippudenMod.Survivors.NarutoShippuden.FourTails;
using NarutoShippudenMod.Survivors.NarutoShippuden.KuramaMode;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace NarutoShippudenMod.Tests
{
    // Issue 14: the forms (Four-Tails, Kurama Chakra Mode, Link Mode): the gauge, the form key, the skills
    // swapped in, the phase, the drain and the way out.
    public class FormTests
    {
        private static string[] Skills(CharacterBody body)
        {
            SkillLocator skills = body.skillLocator;
            return new[] { skills.primary, skills.secondary, skills.utility, skills.special }
                .Select(slot => Language.GetString(slot.skillDef.skillNameToken)).ToArray();
        }

        // The hits the player dealt since the test began, as the game showed them.
        private static float[] Hits() => StandIn.Record.Of("damage")
            .Where(entry => entry.text.StartsWith("QuaneniaNarutoShippudenBody(Clone) -> MonsterBody"))
            .Select(entry => float.Parse(entry.text.Split(": ")[1].Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture)).ToArray();

        private static string Body(CharacterBody body) => EntityStateMachine.FindByCustomName(body.gameObject, "Body").state.GetType().Name;

        [Fact]
        public void TheFourTailsComesOnTheKeyAndLeavesOnIt()
        {
            CharacterBody player = Host.Ready();
            Host.Charge(player);
            Assert.Equal(27, player.GetBuffCount(FourTailsContent.chakraBuff));

            Host.PressForm();
            Assert.Equal("FourTailsEnter", Body(player));
            Engine.Run(1f);
            Assert.True(player.HasBuff(FourTailsContent.formBuff));
            Assert.Equal(new[] { "Chakra Arms", "Chakra Hand", "Crater Leap", "Chakra Roar" }, Skills(player));
            Assert.Equal((75f, 8.75f), (player.armor, player.moveSpeed));

            Host.Monster(player, 3f);
            StandIn.Record.Clear();
            Host.Hold(player, "primary", 0.1f);
            Engine.Run(1f);
            Assert.Contains(26.4f, Hits());

            Host.PressForm();
            Engine.Run(0.5f);
            Assert.False(player.HasBuff(FourTailsContent.formBuff));
            Assert.Equal("Uzumaki Combo", Skills(player)[0]);
            Assert.True(player.HasBuff(KyuubiResidue.residueBuff));
        }
    }
}
