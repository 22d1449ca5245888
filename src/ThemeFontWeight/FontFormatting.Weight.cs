/*
 * Weight arithmetic and comparisons on WPF font weights and editor run properties, used when
 * shifting classification formats.
 */
using Microsoft.FSharp.Core;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using Microsoft.VisualStudio.Text.Formatting;

namespace ThemeFontWeight
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class FontFormatting
    {
        /// <summary>
        /// Moves the original by the selected weight's distance from Normal (400), then clamps the
        /// result to Thin..Black (100..900). For example, original 600 with selected 500 gives 700,
        /// and original 900 with selected 700 gives 1200, which is clamped to 900.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FontWeight relativeWeight(FontWeight selected, FontWeight original)
        {
            int shifted = original.ToOpenTypeWeight() + selected.ToOpenTypeWeight() - FontWeights.Normal.ToOpenTypeWeight();
            int raised = ((FontWeights.Thin.ToOpenTypeWeight() < shifted) ? shifted : FontWeights.Thin.ToOpenTypeWeight());
            int clamped = ((FontWeights.Black.ToOpenTypeWeight() < raised) ? FontWeights.Black.ToOpenTypeWeight() : raised);
            return FontWeight.FromOpenTypeWeight(clamped);
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static bool sameWeightFormat(TextFormattingRunProperties a, TextFormattingRunProperties b)
        {
            // Formats count as equal only when both leave the typeface unset or hold the same
            // typeface, and bold is unset in both or has equal values. All other properties are
            // ignored.
            if (a.TypefaceEmpty == b.TypefaceEmpty && (a.TypefaceEmpty || sameTypeface(a.Typeface, b.Typeface)))
            {
                if (a.BoldEmpty != b.BoldEmpty)
                {
                    return false;
                }

                return a.BoldEmpty || a.Bold == b.Bold;
            }

            return false;
        }
    }
}
