using Avalonia.Media;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

/// <summary>
/// One row of the variant sales tab: a group (variant, size, colour, brand or category) with its
/// figures and its share of the shown revenue (written from VariantSalesViewModel).
/// </summary>
public class VariantSalesRow
{
    public string Label { get; init; } = string.Empty;
    public string SubLabel { get; init; } = string.Empty;
    public IBrush? ColorBrush { get; init; }
    public decimal Quantity { get; init; }
    public decimal Revenue { get; init; }
    public decimal Cost { get; init; }
    public decimal Profit { get; init; }
    public string ShareText { get; init; } = string.Empty;
    public double ShareWidth { get; init; }
}
