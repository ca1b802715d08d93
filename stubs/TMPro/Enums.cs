// Stand-in for TextMeshPro (TMPro): TextAlignmentOptions, TextOverflowModes and FontStyles.
namespace TMPro
{
    /// <summary>
    /// TextMeshPro also has justified and baseline alignments.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260,
        Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
    }

    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3 }

    [System.Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }
}
