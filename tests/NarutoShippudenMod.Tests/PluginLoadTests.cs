using Xunit;

namespace NarutoShippudenMod.Tests
{
    public class PluginLoadTests
    {
        [Fact]
        public void PluginAssemblyBuilds()
        {
            Assert.NotNull(typeof(NarutoShippudenMod.Modules.SkillDefInfo).Assembly);
        }
    }
}
