using Avalonia.Media;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;

namespace JalneVik.Desktop.Utilities;

/// <summary>
/// The colours and paints the analytics charts and rows share (written from its callers: the
/// category share chart and the category rows' profit colour).
/// </summary>
public static class AnalyticsChartTheme
{
    public static readonly SKColor PrimaryColor = SKColor.Parse("#2563EB");
    public static readonly SKColor SuccessColor = SKColor.Parse("#16A34A");
    public static readonly SKColor DangerColor = SKColor.Parse("#DC2626");

    /// <summary>The slice colours of a share chart, in order.</summary>
    public static readonly SKColor[] CategoricalPalette =
    [
        PrimaryColor, SuccessColor, SKColor.Parse("#F59E0B"), DangerColor,
        SKColor.Parse("#7C3AED"), SKColor.Parse("#0891B2"), SKColor.Parse("#DB2777"), SKColor.Parse("#64748B"),
    ];

    /// <summary>The fill of the index-th slice; indexes past the palette wrap round.</summary>
    public static SolidColorPaint CategoricalFill(int index) => new(CategoricalPalette[index % CategoricalPalette.Length]);

    public static IBrush ToBrush(SKColor color) => new SolidColorBrush(Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue));
}
