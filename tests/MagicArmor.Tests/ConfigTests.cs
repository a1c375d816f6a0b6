/*
 * Checks how the module reads its config.xml. A shipped file with its Ratio changed must reach the
 * ConfigParam and the log line, with no error. A missing file, or one with a value that cannot be
 * parsed, must leave every setting at its default and log an opening error.
 */
using Xunit;

namespace MagicArmor.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void ConfigXmlValuesReachTheModule()
        {
            // Only the Ratio is edited, so the other expected values are the shipped file's own.
            ConfigParam config = TestGame.Load(TestGame.ShippedConfig.Replace("<Ratio>0.9</Ratio>", "<Ratio>1.5</Ratio>")).config;

            Assert.Equal(1.5, config.Ratio);
            Assert.Equal(new[] { "Demonic", "DemonicHead", "DemonicLegs", "DemonicGloves", "DemonicCape", "Q" },
                new[] { config.Armor, config.Head, config.Legs, config.Gloves, config.Cape, config.TPKey });
            Assert.True(config.DebugOutput && config.Effect);
            Assert.Contains("Magic Armor actived Ratio : 1.5,Debug : True Effect : True", TestGame.Log);
            Assert.DoesNotContain("error", TestGame.Log);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<ConfigParam><Ratio>0.5</Ratio><DebugOutput>maybe</DebugOutput></ConfigParam>")]
        public void MissingOrMalformedConfigFallsBackToDefaults(string configXml)
        {
            // Null deletes config.xml. The second case holds a valid Ratio of 0.5, yet it still
            // expects 0.9, so one bad field makes the whole file fall back to the defaults.
            ConfigParam config = TestGame.Load(configXml).config;

            Assert.Equal(0.9, config.Ratio);
            Assert.Equal(new[] { "Demonic", "DemonicHead", "DemonicLegs", "DemonicGloves", "DemonicCape", "Q" },
                new[] { config.Armor, config.Head, config.Legs, config.Gloves, config.Cape, config.TPKey });
            Assert.True(config.DebugOutput && config.Effect);
            Assert.Contains(" ON General opening error] : ", TestGame.Log);
        }
    }
}
