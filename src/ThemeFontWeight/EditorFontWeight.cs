namespace ThemeFontWeight
{
    /// <summary>
    /// Font weights from thin to black, valued as OpenType weights so that apply can hand the
    /// integer to FontWeight.FromOpenTypeWeight.
    /// </summary>
    public enum EditorFontWeight
    {
        Thin = 100,
        ExtraLight = 200,
        Light = 300,
        Normal = 400,
        Medium = 500,
        SemiBold = 600,
        Bold = 700,
        ExtraBold = 800,
        Black = 900
    }
}
