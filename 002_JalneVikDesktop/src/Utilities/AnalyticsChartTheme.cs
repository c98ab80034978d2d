using Avalonia.Media;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;

namespace JalneVik.Desktop.Utilities;

/// <summary>
/// The colours and paints the analytics charts and rows share (written from its callers: the
/// category share chart and the category rows' profit colour; the analytics tabs and the premium
/// charts). Each paint is a new one, as a chart owns the paints it draws with.
/// </summary>
public static class AnalyticsChartTheme
{
    public static readonly SKColor PrimaryColor = SKColor.Parse("#2563EB");
    public static readonly SKColor SuccessColor = SKColor.Parse("#16A34A");
    public static readonly SKColor DangerColor = SKColor.Parse("#DC2626");
    public static readonly SKColor WarningColor = SKColor.Parse("#F59E0B");
    public static readonly SKColor SecondaryColor = SKColor.Parse("#0891B2");
    public static readonly SKColor PurpleColor = SKColor.Parse("#7C3AED");
    public static readonly SKColor TextColor = SKColor.Parse("#64748B");

    public static SolidColorPaint PrimaryFill => new(PrimaryColor);
    public static SolidColorPaint SuccessFill => new(SuccessColor);
    public static SolidColorPaint DangerFill => new(DangerColor);
    public static SolidColorPaint WarningFill => new(WarningColor);
    public static SolidColorPaint SecondaryFill => new(SecondaryColor);
    public static SolidColorPaint PurpleFill => new(PurpleColor);
    public static SolidColorPaint WhiteFill => new(SKColors.White);
    public static SolidColorPaint PrimaryStroke(float thickness) => new(PrimaryColor) { StrokeThickness = thickness };
    public static SolidColorPaint SuccessStroke(float thickness) => new(SuccessColor) { StrokeThickness = thickness };
    public static SolidColorPaint DangerStroke(float thickness) => new(DangerColor) { StrokeThickness = thickness };
    public static SolidColorPaint WarningStroke(float thickness) => new(WarningColor) { StrokeThickness = thickness };
    public static LinearGradientPaint SuccessGradientArea => GradientArea(SuccessColor);
    public static LinearGradientPaint PrimaryGradientArea => GradientArea(PrimaryColor);
    public static LinearGradientPaint DangerGradientArea => GradientArea(DangerColor);
    private static LinearGradientPaint GradientArea(SKColor color) => new([color.WithAlpha(90), color.WithAlpha(0)], new SKPoint(0.5f, 0), new SKPoint(0.5f, 1));
    public static SolidColorPaint AxisLabelsPaint => new(TextColor);
    public static SolidColorPaint AxisSeparatorsPaint => new(SKColor.Parse("#E2E8F0")) { StrokeThickness = 1 };
    public static SolidColorPaint TooltipTextPaint => new(SKColor.Parse("#0F172A"));
    public static SolidColorPaint LegendTextPaint => new(TextColor);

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
