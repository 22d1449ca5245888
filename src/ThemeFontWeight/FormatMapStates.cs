/*
 * Exposes the weak table that holds one FormatMapState per classification format map, plus the
 * factory that creates a state the first time a map is looked up.
 */
using FontWeightConfig;
using Microsoft.FSharp.Core;
using Microsoft.VisualStudio.Text.Classification;
using System.Runtime.CompilerServices;

namespace ThemeFontWeight
{
    [CompilationMapping(SourceConstructFlags.Module)]
    internal static class FormatMapStates
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static ConditionalWeakTable<IClassificationFormatMap, FormatMapState> states
        {
            get
            {
                return FormatMapCache.FormatMapStates;
            }
        }

        [CompilationMapping(SourceConstructFlags.Closure)]
        internal static class FormatMapStateFactory
        {
            internal static FormatMapState Invoke(IClassificationFormatMap map)
            {
                // A new state takes the map's default text properties at this moment as both the
                // original and the effective baseline.
                return new FormatMapState(map);
            }
        }
    }
}
