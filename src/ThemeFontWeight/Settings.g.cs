using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace ThemeFontWeight
{
    /// <summary>Stores the user's requested font weight for each theme: the weight drawn on a light background and on a dark background.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class WeightSettings : IEquatable<WeightSettings>, IComparable<WeightSettings>, IComparable
        , IStructuralEquatable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal EditorFontWeight LightWeight;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal EditorFontWeight DarkWeight;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public EditorFontWeight Light
        {
            [DebuggerNonUserCode]
            get
            {
                return LightWeight;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public EditorFontWeight Dark
        {
            [DebuggerNonUserCode]
            get
            {
                return DarkWeight;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WeightSettings))]
        public WeightSettings(EditorFontWeight light, EditorFontWeight dark)
        {
            LightWeight = light;
            DarkWeight = dark;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<WeightSettings, string>, Unit, string, string, WeightSettings>("%+A")).Invoke(this);
        }

        public int CompareTo(WeightSettings obj)
        {
            if (obj == null)
            {
                return 1;
            }

            int num = ((LightWeight > obj.LightWeight) ? 1 : 0) - ((LightWeight < obj.LightWeight) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }

            if (num > 0)
            {
                return num;
            }

            return ((DarkWeight > obj.DarkWeight) ? 1 : 0) - ((DarkWeight < obj.DarkWeight) ? 1 : 0);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((WeightSettings)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            WeightSettings weightSettings = (WeightSettings)obj;
            if (weightSettings == null)
            {
                return 1;
            }

            int num = ((LightWeight > weightSettings.LightWeight) ? 1 : 0) - ((LightWeight < weightSettings.LightWeight) ? 1 : 0);
            if (num < 0)
            {
                return num;
            }

            if (num > 0)
            {
                return num;
            }

            return ((DarkWeight > weightSettings.DarkWeight) ? 1 : 0) - ((DarkWeight < weightSettings.DarkWeight) ? 1 : 0);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (int)DarkWeight + ((num << 6) + (num >> 2));
            return -1640531527 + (int)LightWeight + ((num << 6) + (num >> 2));
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(WeightSettings obj, IEqualityComparer comp)
        {
            if (obj != null)
            {
                if (LightWeight == obj.LightWeight)
                {
                    return DarkWeight == obj.DarkWeight;
                }

                return false;
            }

            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            WeightSettings weightSettings = obj as WeightSettings;
            if (weightSettings != null)
            {
                return Equals(weightSettings, comp);
            }

            return false;
        }

        public bool Equals(WeightSettings obj)
        {
            if (obj != null)
            {
                if (LightWeight == obj.LightWeight)
                {
                    return DarkWeight == obj.DarkWeight;
                }

                return false;
            }

            return false;
        }

        public sealed override bool Equals(object obj)
        {
            WeightSettings weightSettings = obj as WeightSettings;
            if (weightSettings != null)
            {
                return Equals(weightSettings);
            }

            return false;
        }
    }
}
