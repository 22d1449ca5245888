using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Utilities.UnifiedSettings;

namespace ThemeFontWeight
{
    [CompilationMapping(SourceConstructFlags.Module)]
    internal static class Settings
    {
        /// <summary>
        /// Returns Error with the moniker and retrieval outcome when the setting cannot be read,
        /// and otherwise the result of parsing the stored string.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpResult<EditorFontWeight, string> readWeight(ISettingsReader reader, string moniker)
        {
            SettingRetrieval<string> value = reader.GetValue<string>(moniker, (SettingReadOptions)3);
            if (value.Outcome == SettingRetrievalOutcome.Success)
            {
                return ThemeFontWeight.Policy.parseWeight(value.Value);
            }

            string[] obj = new string[6] { "Cannot read '", moniker, "': ", null, null, null };
            SettingRetrievalOutcome outcome = value.Outcome;
            SettingRetrievalOutcome settingRetrievalOutcome = outcome;
            obj[3] = settingRetrievalOutcome.ToString();
            obj[4] = ". ";
            obj[5] = value.Message;
            return FSharpResult<EditorFontWeight, string>.NewError(string.Concat(obj));
        }

        /// <summary>
        /// The light theme is checked first, so when both settings fail only the light theme's
        /// error is reported.
        /// </summary>
        internal static FSharpResult<WeightSettings, string> read(ISettingsReader reader)
        {
            FSharpResult<EditorFontWeight, string> fSharpResult = readWeight(reader, "environment.themeFontWeight.lightTheme");
            FSharpResult<EditorFontWeight, string> fSharpResult2 = readWeight(reader, "environment.themeFontWeight.darkTheme");
            string errorValue;
            if (fSharpResult.Tag == FSharpResult<EditorFontWeight, string>.Tags.Error)
            {
                errorValue = fSharpResult.ErrorValue;
            }
            else
            {
                if (fSharpResult2.Tag != FSharpResult<EditorFontWeight, string>.Tags.Error)
                {
                    EditorFontWeight resultValue = fSharpResult.ResultValue;
                    EditorFontWeight resultValue2 = fSharpResult2.ResultValue;
                    return FSharpResult<WeightSettings, string>.NewOk(new WeightSettings(resultValue, resultValue2));
                }

                errorValue = fSharpResult2.ErrorValue;
            }

            return FSharpResult<WeightSettings, string>.NewError(errorValue);
        }
    }
}
