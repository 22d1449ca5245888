/*
 * Drives Settings.read with an in-memory reader that takes the place of the one Visual Studio
 * supplies. The tests check the value it returns, the read options it passes, and the error text
 * when a setting is missing or its stored name does not parse. Each test builds a fresh reader, so
 * recorded options never carry over.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Utilities.UnifiedSettings;
using ThemeFontWeight;
using Xunit;

namespace ThemeFontWeight.Tests
{
    /// <summary>
    /// A settings reader as Visual Studio hands one in: it answers from a table of stored
    /// strings, and a moniker missing from the table is not registered.
    /// </summary>
    internal sealed class TableSettingsReader : ISettingsReader
    {
        /// <summary>
        /// Maps each moniker to its stored string; a moniker left out is reported as NotRegistered.
        /// </summary>
        internal readonly Dictionary<string, string> Stored = new Dictionary<string, string>();
        /// <summary>
        /// Holds the options of every generic read in call order, so tests can check the flags that
        /// Settings.read passed.
        /// </summary>
        internal readonly List<SettingReadOptions> Options = new List<SettingReadOptions>();

        public SettingRetrieval<T> GetValue<T>(string moniker, SettingReadOptions options)
        {
            Options.Add(options);
            // The stored string is cast through object to T, which succeeds only when T is string.
            // A miss returns NotRegistered with a message that names the moniker.
            return Stored.TryGetValue(moniker, out string value)
                ? new SettingRetrieval<T>(SettingRetrievalOutcome.Success, null, (T)(object)value)
                : new SettingRetrieval<T>(SettingRetrievalOutcome.NotRegistered, $"'{moniker}' is not registered.", default);
        }

        /// <summary>
        /// Every other reader member throws, so a test fails if Settings.read reaches any of them.
        /// </summary>
        public SettingRetrieval<object> GetValue(string moniker, Type type, SettingReadOptions options) => throw new NotSupportedException();
        public SettingRetrieval<IReadOnlyList<T>> GetArray<T>(string moniker, SettingReadOptions options) => throw new NotSupportedException();
        public IReadOnlyList<T> GetArrayOrThrow<T>(string moniker) => throw new NotSupportedException();
        public T GetValueOrThrow<T>(string moniker) => throw new NotSupportedException();
        public object GetValueOrThrow(string moniker, Type type) => throw new NotSupportedException();
        public IDisposable SubscribeToChanges(Action<SettingsUpdate> handler, params string[] monikerPatterns) => throw new NotSupportedException();
    }

    public class SettingsTests
    {
        private static TableSettingsReader Reader(string light, string dark)
        {
            TableSettingsReader reader = new TableSettingsReader();
            // A null argument leaves the moniker out of the table, which makes its read come back
            // NotRegistered.
            if (light != null)
            {
                reader.Stored[Policy.LightSetting] = light;
            }

            if (dark != null)
            {
                reader.Stored[Policy.DarkSetting] = dark;
            }

            return reader;
        }

        [Fact]
        public void ReadsBothWeightsWithValidation()
        {
            TableSettingsReader reader = Reader("light", "semiBold");

            var result = Settings.read(reader);

            Assert.True(result.IsOk);
            Assert.Equal(new WeightSettings(EditorFontWeight.Light, EditorFontWeight.SemiBold), result.ResultValue);
            // Only a registered, validated value may be read, or any stored string would be taken.
            Assert.All(reader.Options, options => Assert.True(options.HasFlag(SettingReadOptions.RequireValidation)));
        }

        [Fact]
        public void ReportsTheFailingSettingAndLightFirst()
        {
            var lightMissing = Settings.read(Reader(null, "bold"));
            // With both settings missing the error equals the light-only one, so the light setting
            // is read and checked before the dark.
            var bothMissing = Settings.read(Reader(null, null));
            var darkMissing = Settings.read(Reader("bold", null));

            Assert.True(lightMissing.IsError);
            // The message is built as "Cannot read", the quoted moniker, the outcome name, and
            // then the reader's own message.
            Assert.Equal("Cannot read 'environment.themeFontWeight.lightTheme': NotRegistered. 'environment.themeFontWeight.lightTheme' is not registered.", lightMissing.ErrorValue);
            Assert.Equal(lightMissing.ErrorValue, bothMissing.ErrorValue);
            Assert.True(darkMissing.IsError);
            Assert.StartsWith("Cannot read 'environment.themeFontWeight.darkTheme': NotRegistered.", darkMissing.ErrorValue);
        }

        [Fact]
        public void RejectsAStoredNameThatDoesNotParse()
        {
            var result = Settings.read(Reader("normal", "heavy"));

            Assert.True(result.IsError);
            // A parse failure is reported with Policy's message alone, without the "Cannot read"
            // prefix.
            Assert.Equal("Unsupported font weight 'heavy'.", result.ErrorValue);
        }
    }
}
