/*
 * Maps setting strings to editor font weights and picks the weight to use for the current
 * background. A setting value is parsed by walking the ordered name table with a closure that
 * compares names, giving either a weight or an error message. A background colour is classed as
 * dark or light by brightness, and that flag chooses between the dark and light weights of a
 * settings pair.
 */
namespace ThemeFontWeight
{
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;

  public static class Policy
  {
    /// <summary>
    /// Setting key to read the current value of the light-theme font weight from.
    /// </summary>
    public const string LightSetting = "environment.themeFontWeight.lightTheme";

    /// <summary>
    /// Setting key to read the current value of the dark-theme font weight from.
    /// </summary>
    public const string DarkSetting = "environment.themeFontWeight.darkTheme";

    /// <summary>
    /// Ordered from thinnest to heaviest. Names are matched case-sensitively, so "Bold" is not
    /// found, and the first entry with a matching name wins.
    /// </summary>
    public static FSharpList<System.Tuple<string, EditorFontWeight>> weights { get; } =
      FSharpList<System.Tuple<string, EditorFontWeight>>.Cons(
        new System.Tuple<string, EditorFontWeight>("thin", EditorFontWeight.Thin),
          FSharpList<System.Tuple<string, EditorFontWeight>>.Cons(
            new System.Tuple<string, EditorFontWeight>("extraLight", EditorFontWeight.ExtraLight),
              FSharpList<System.Tuple<string, EditorFontWeight>>.Cons(
                new System.Tuple<string, EditorFontWeight>("light", EditorFontWeight.Light),
                  FSharpList<System.Tuple<string, EditorFontWeight>>.Cons(
                    new System.Tuple<string, EditorFontWeight>("normal", EditorFontWeight.Normal),
                      FSharpList<System.Tuple<string, EditorFontWeight>>.Cons(
                        new System.Tuple<string, EditorFontWeight>("medium", EditorFontWeight.Medium),
                          FSharpList<System.Tuple<string, EditorFontWeight>>.Cons(
                            new System.Tuple<string, EditorFontWeight>("semiBold", EditorFontWeight.SemiBold),
                              FSharpList<System.Tuple<string, EditorFontWeight>>.Cons(
                                new System.Tuple<string, EditorFontWeight>("bold", EditorFontWeight.Bold),
                                  FSharpList<System.Tuple<string, EditorFontWeight>>.Cons(
                                    new System.Tuple<string, EditorFontWeight>("extraBold", EditorFontWeight.ExtraBold),
                                      FSharpList<System.Tuple<string, EditorFontWeight>>.Cons(
                                        new System.Tuple<string, EditorFontWeight>(
                                          "black",
                                          EditorFontWeight.Black),
                                          FSharpList<System.Tuple<string, EditorFontWeight>>.Empty)))))))));
    /// <summary>
    /// Both themes start at Normal.
    /// </summary>
    public static WeightSettings defaults { get; } =
      new WeightSettings(
        EditorFontWeight.Normal,
        EditorFontWeight.Normal);

    /// <summary>
    /// Enum.IsDefined throws rather than returning false when weight is neither an
    /// EditorFontWeight, its underlying integer type, nor a string.
    /// </summary>
    public static bool isValidWeight<a>(a weight) => System.Enum.IsDefined(typeof(EditorFontWeight), weight);

    /// <summary>
    /// A background counts as dark when its perceived brightness (ITU-R BT.601 weights) lies
    /// below the middle of the 0 to 255 range.
    /// </summary>
    public static bool isDarkBackground(byte r, byte g, byte b) => (299 * r + 587 * g + 114 * b) / 1000 < 128;

    /// <summary>
    /// The dark-theme weight on a dark background, otherwise the light-theme weight.
    /// </summary>
    public static EditorFontWeight selectWeight(bool isDark, WeightSettings settings) => isDark ? settings.Dark : settings.Light;

    public static FSharpResult<EditorFontWeight, string> parseWeight(string value) {
      // F# represents None as null, which is why the result is tested against null.
      FSharpOption<System.Tuple<string, EditorFontWeight>> match = ListModule.TryFind(
        new Policy.WeightNameMatcher(value),
        Policy.weights);
      
      if (match == null)
      {
        // A null value matches no name and is shown as an empty string in the message.
        return FSharpResult<EditorFontWeight, string>.NewError(
          $"Unsupported font weight '{value}'.");
      }
      else
      {
        return FSharpResult<EditorFontWeight, string>.NewOk(match.Value.Item2);
      }
    }

    /// <summary>
    /// Closure over the value being parsed; TryFind calls Invoke on each entry in list order until
    /// it returns true.
    /// </summary>
    [System.Serializable]
    internal sealed class WeightNameMatcher : FSharpFunc<System.Tuple<string, EditorFontWeight>, bool>
    {
      public string value;

      internal WeightNameMatcher(string value) => this.value = value;

      public override bool Invoke(System.Tuple<string, EditorFontWeight> tupledArg) {
        string name = tupledArg.Item1;
        // Ordinal comparison, so case and culture both matter.
        return string.Equals(name, this.value);
      }
    }
  }
}
