/*
 * Checks that a component reports itself used only when the settings name this component, even if
 * the Used flag is set.
 */
using PRIRONOR.Common.AgentParams;
using Xunit;

namespace Tests
{
    public class InitTests
    {
        [Theory]
        [InlineData("SqlServer Database Setting", true, true)]
        [InlineData("Oracle Database Setting", true, false)]
        public void UsedOnlyForThisComponentsSettings(string name, bool used, bool expected)
        {
            var component = Plugin.Component(new SqlServerSettings { Name = name, Used = used });
            Assert.Equal(expected, component.Used);
        }
    }
}
