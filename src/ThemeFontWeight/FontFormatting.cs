using Microsoft.FSharp.Core;
using System.Windows;
using System.Windows.Media;
using Microsoft.VisualStudio.Text.Formatting;

namespace ThemeFontWeight
{
    public static partial class FontFormatting
    {
        /// <summary>
        /// Two typefaces are the same when family, style, weight and stretch all match.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static bool sameTypeface(Typeface a, Typeface b)
        {
            if (a.FontFamily.Equals(b.FontFamily) && a.Style == b.Style && a.Weight == b.Weight)
            {
                return a.Stretch == b.Stretch;
            }

            return false;
        }

        /// <summary>
        /// Undoes the typeface and bold that this extension applied, when the current format still
        /// holds them; every other change is kept. A format that someone else has re-weighted since
        /// is taken as it is, and with nothing applied yet the current format is the original.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static TextFormattingRunProperties restoreOwnedWeight(TextFormattingRunProperties original, TextFormattingRunProperties applied, TextFormattingRunProperties current)
        {
            if (applied == null || !sameWeightFormat(current, applied))
            {
                return current;
            }

            TextFormattingRunProperties restored = (original.TypefaceEmpty ? current.ClearTypeface() : current.SetTypeface(original.Typeface));
            return (original.BoldEmpty ? restored.ClearBold() : restored.SetBold(original.Bold));
        }

        /// <summary>
        /// The original default format with its typeface's weight shifted by the selected weight.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static TextFormattingRunProperties shiftDefault(FontWeight weight, TextFormattingRunProperties original)
        {
            Typeface typeface = original.Typeface;
            return original.SetTypeface(new Typeface(typeface.FontFamily, typeface.Style, relativeWeight(weight, typeface.Weight), typeface.Stretch));
        }

        /// <summary>
        /// The explicit format to write for one classification. One that sets neither typeface nor
        /// bold inherits the shifted default, so its original stays. Otherwise the effective weight
        /// (Bold or Normal from an explicit bold flag, else the typeface's own) is shifted; when
        /// that changes it, bold is cleared and the effective typeface carries the new weight.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static TextFormattingRunProperties shiftClassification(FontWeight weight, TextFormattingRunProperties effective, TextFormattingRunProperties original)
        {
            if (original.TypefaceEmpty && original.BoldEmpty)
            {
                return original;
            }

            Typeface typeface = effective.Typeface;
            FontWeight effectiveWeight = (effective.BoldEmpty ? typeface.Weight : (effective.Bold ? FontWeights.Bold : FontWeights.Normal));
            FontWeight shifted = relativeWeight(weight, effectiveWeight);
            if (shifted == effectiveWeight)
            {
                return original;
            }

            return original.ClearBold().SetTypeface(new Typeface(typeface.FontFamily, typeface.Style, shifted, typeface.Stretch));
        }
    }
}
