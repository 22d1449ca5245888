/*
 * Checks the weight policy through its public members: exact name parsing, which values count as
 * valid weights, the brightness rule that separates dark from light backgrounds, and the choice of
 * weight by theme. Each test calls Policy directly with plain values and shares no state.
 */
using System;
using System.Linq;
using ThemeFontWeight;
using Xunit;

namespace ThemeFontWeight.Tests
{
    public class PolicyTests
    {
        [Fact]
        public void ParsesEveryListedNameInOrder()
        {
            string[] names = { "thin", "extraLight", "light", "normal", "medium", "semiBold", "bold", "extraBold", "black" };
            EditorFontWeight[] parsed = names.Select(name => Policy.parseWeight(name).ResultValue).ToArray();

            Assert.Equal(names, Policy.weights.Select(pair => pair.Item1));
            // Range 1..9 times 100 gives 100, 200, … 900, which are the enum values Thin through
            // Black, so the nth name must parse to the nth weight.
            Assert.Equal(Enumerable.Range(1, 9).Select(i => (EditorFontWeight)(i * 100)), parsed);
        }

        [Theory]
        [InlineData("Bold")]
        [InlineData("BOLD")]
        [InlineData(" bold")]
        [InlineData(null)]
        public void RejectsOtherNamesWithTheirMessage(string value)
        {
            var result = Policy.parseWeight(value);

            Assert.True(result.IsError);
            // Matching is exact, so a different case or a leading space is rejected, and the
            // message quotes the value as given.
            Assert.Equal($"Unsupported font weight '{value}'.", result.ErrorValue);
        }

        [Fact]
        public void ValidWeightsAreDefinedValuesOrTheirIntegers()
        {
            Assert.True(Policy.isValidWeight(EditorFontWeight.Bold));
            Assert.True(Policy.isValidWeight(700));
            Assert.False(Policy.isValidWeight(450));
            // Thin | Bold is 100 | 700 = 764, which is not a defined weight, so a combined flag
            // value is refused.
            Assert.False(Policy.isValidWeight(EditorFontWeight.Thin | EditorFontWeight.Bold));
            // An int is accepted, but a long is expected to throw rather than return false.
            Assert.Throws<ArgumentException>(() => Policy.isValidWeight(700L));
        }

        [Fact]
        public void DarknessFollowsPerceivedBrightness()
        {
            Assert.True(Policy.isDarkBackground(0x1E, 0x1E, 0x1E));
            Assert.False(Policy.isDarkBackground(0xF5, 0xF5, 0xF5));
            // For a gray, the cut between dark and light falls between 127 and 128.
            Assert.True(Policy.isDarkBackground(127, 127, 127));
            Assert.False(Policy.isDarkBackground(128, 128, 128));
            // Green weighs most and blue least in brightness.
            Assert.False(Policy.isDarkBackground(0, 255, 0));
            Assert.True(Policy.isDarkBackground(0, 0, 255));
        }

        [Fact]
        public void SelectsTheWeightOfTheBackgroundsTheme()
        {
            // The light-theme weight comes first and the dark-theme weight second, and a dark
            // background selects the second.
            WeightSettings settings = new WeightSettings(EditorFontWeight.Light, EditorFontWeight.Bold);

            Assert.Equal(EditorFontWeight.Bold, Policy.selectWeight(true, settings));
            Assert.Equal(EditorFontWeight.Light, Policy.selectWeight(false, settings));
        }
    }
}
