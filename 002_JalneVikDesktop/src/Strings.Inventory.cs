namespace JalneVik.Desktop;

public static partial class Strings
{
    // The variant stock rows: the cell of a size group a variant has no size in (the filters skip
    // "-"), the swatch of a variant without a colour, and the number formats of prices and counts.
    public const string Yok = "-";
    public const string CHex0 = "#000000";
    public const string N2 = "N2";
    public const string U7 = "0.###";
}
