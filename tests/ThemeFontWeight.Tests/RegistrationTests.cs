/*
 * Reads the registration.json copied next to the test assembly. For each theme, it checks that the
 * setting is registered as a string, that its allowed values are Policy's names in order, and that
 * its default parses to Policy's default for that theme.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using ThemeFontWeight;
using Xunit;

namespace ThemeFontWeight.Tests
{
    public class RegistrationTests
    {
        /// <summary>
        /// Visual Studio validates each read against the registration, so its allowed values and
        /// default must be exactly what Policy parses.
        /// </summary>
        [Theory]
        [InlineData(Policy.LightSetting)]
        [InlineData(Policy.DarkSetting)]
        public void RegistersTheNamesThatPolicyParses(string moniker)
        {
            using JsonDocument registration = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "registration.json")));
            JsonElement setting = registration.RootElement.GetProperty("properties").GetProperty(moniker);
            // Collects the allowed values as strings, in file order.
            string[] allowed = setting.GetProperty("enum").EnumerateArray().Select(value => value.GetString()).ToArray();

            Assert.Equal("string", setting.GetProperty("type").GetString());
            Assert.Equal(Policy.weights.Select(pair => pair.Item1), allowed);
            Assert.All(allowed, value => Assert.True(Policy.parseWeight(value).IsOk));
            // The light moniker is checked against the light default, and the other row against
            // the dark default.
            EditorFontWeight expectedDefault = (moniker == Policy.LightSetting ? Policy.defaults.Light : Policy.defaults.Dark);
            Assert.Equal(expectedDefault, Policy.parseWeight(setting.GetProperty("default").GetString()).ResultValue);
        }
    }
}
