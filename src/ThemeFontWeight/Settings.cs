/*
 * Reads the light and dark weight settings from a settings reader and combines them into one
 * WeightSettings result, or into an error message.
 */
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Utilities.UnifiedSettings;

namespace ThemeFontWeight
{
    [CompilationMapping(SourceConstructFlags.Module)]
    internal static class Settings
    {
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpResult<EditorFontWeight, string> readWeight(ISettingsReader reader, string moniker)
        {
            // Validation is required. Any outcome other than Success becomes an error naming the
            // moniker, the outcome and the reader's message, and a value that is read successfully
            // must still pass Policy.parseWeight.
            SettingRetrieval<string> value = reader.GetValue<string>(moniker, SettingReadOptions.RequireValidation);
            if (value.Outcome == SettingRetrievalOutcome.Success)
            {
                return Policy.parseWeight(value.Value);
            }

            return FSharpResult<EditorFontWeight, string>.NewError(string.Concat("Cannot read '", moniker, "': ", value.Outcome.ToString(), ". ", value.Message));
        }

        internal static FSharpResult<WeightSettings, string> read(ISettingsReader reader)
        {
            // Both settings are read before either one is checked. If both fail, only the light
            // setting's error is returned.
            FSharpResult<EditorFontWeight, string> light = readWeight(reader, Policy.LightSetting);
            FSharpResult<EditorFontWeight, string> dark = readWeight(reader, Policy.DarkSetting);
            string errorValue;
            if (light.Tag == FSharpResult<EditorFontWeight, string>.Tags.Error)
            {
                errorValue = light.ErrorValue;
            }
            else
            {
                if (dark.Tag != FSharpResult<EditorFontWeight, string>.Tags.Error)
                {
                    return FSharpResult<WeightSettings, string>.NewOk(new WeightSettings(light.ResultValue, dark.ResultValue));
                }

                errorValue = dark.ErrorValue;
            }

            return FSharpResult<WeightSettings, string>.NewError(errorValue);
        }
    }
}
