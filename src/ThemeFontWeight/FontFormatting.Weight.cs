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
        /// Adds the selected weight's offset from Normal to the original weight and clamps the
        /// result to 100 to 900. Example: original 700 with selected 300 gives 700 + 300 - 400 =
        /// 600, and original 200 with selected 100 gives -100, which is raised to 100.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FontWeight relativeWeight(FontWeight selected, FontWeight original)
        {
            int num = original.ToOpenTypeWeight() + selected.ToOpenTypeWeight();
            int num2 = num - FontWeights.Normal.ToOpenTypeWeight();
            int num3 = ((100 < num2) ? num2 : 100);
            int num4 = ((900 < num3) ? 900 : num3);
            return FontWeight.FromOpenTypeWeight(num4);
        }

        /// <summary>
        /// Compares only typeface and bold. When one side sets a value that the other leaves empty,
        /// they count as different.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static bool sameWeightFormat(TextFormattingRunProperties a, TextFormattingRunProperties b)
        {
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
