using Microsoft.FSharp.Core;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Formatting;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ThemeFontWeight
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    internal partial class FormatMapState
    {
        internal FormatBaseline DefaultBaselineStore;
        internal Dictionary<IClassificationType, FormatBaseline> ClassificationBaselineStore;
        internal bool MissingClassificationReported;
        /// <summary>
        /// A new map's state starts from the map's default text properties, with no
        /// classification seen yet.
        /// </summary>
        internal FormatMapState(IClassificationFormatMap map)
        {
            DefaultBaselineStore = new FormatBaseline(map.DefaultTextProperties, map.DefaultTextProperties);
            ClassificationBaselineStore = new Dictionary<IClassificationType, FormatBaseline>();
        }

        internal FormatBaseline BaselineDefault
        {
            [DebuggerNonUserCode]
            get
            {
                return DefaultBaselineStore;
            }
        }

        internal Dictionary<IClassificationType, FormatBaseline> ClassificationBaselines
        {
            [DebuggerNonUserCode]
            get
            {
                return ClassificationBaselineStore;
            }
        }

        internal bool ReportedMissingClassification
        {
            [DebuggerNonUserCode]
            get
            {
                return MissingClassificationReported;
            }

            [DebuggerNonUserCode]
            set
            {
                MissingClassificationReported = value;
            }
        }
    }
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    internal class FormatBaseline
    {
        internal TextFormattingRunProperties OriginalFormat;
        internal TextFormattingRunProperties EffectiveFormat;
        internal TextFormattingRunProperties AppliedFormat;
        /// <summary>
        /// Nothing is applied until the first pass records its result.
        /// </summary>
        internal FormatBaseline(TextFormattingRunProperties original, TextFormattingRunProperties effective)
        {
            OriginalFormat = original;
            EffectiveFormat = effective;
        }

        internal TextFormattingRunProperties Original
        {
            [DebuggerNonUserCode]
            get
            {
                return OriginalFormat;
            }

            [DebuggerNonUserCode]
            set
            {
                OriginalFormat = value;
            }
        }

        internal TextFormattingRunProperties Effective
        {
            [DebuggerNonUserCode]
            get
            {
                return EffectiveFormat;
            }

            [DebuggerNonUserCode]
            set
            {
                EffectiveFormat = value;
            }
        }

        internal TextFormattingRunProperties Applied
        {
            [DebuggerNonUserCode]
            get
            {
                return AppliedFormat;
            }

            [DebuggerNonUserCode]
            set
            {
                AppliedFormat = value;
            }
        }
    }
}
