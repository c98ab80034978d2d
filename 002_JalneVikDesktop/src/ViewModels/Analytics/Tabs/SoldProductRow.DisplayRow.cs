using JalneVik.Application.DTOs;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

/// <summary>One row of the Sold Products tab. Wraps a backend
/// <see cref="SoldProductDto"/> with display formatting and the
/// derived values the data grid binds to.
///
/// <para>Two display modes:
/// <list type="bullet">
///   <item><description><b>Plain product</b>: <see cref="BreakdownText"/>
///     is empty, and <see cref="IsLoss"/> reflects whether the row's
///     profit is negative.</description></item>
///   <item><description><b>Variant-bearing product</b>:
///     <see cref="BreakdownText"/> is a compact variant summary
///     ("M × 120, L × 80").</description></item>
/// </list>
///
/// All numeric and display properties are init-only, so the row is fully
/// immutable once constructed.</para></summary>
public sealed class SoldProductRow
{
    /// <summary>The underlying <see cref="SoldProductDto"/>. Kept
    /// on the row in addition to the formatted strings.</summary>
    public SoldProductDto Source { get; init; } = new();

    /// <summary>Display name of the product.</summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>Category display name. It may be empty.</summary>
    public string Category { get; init; } = string.Empty;

    /// <summary>Pre-formatted quantity display
    /// ("120.00", "4.500 kg", etc.).</summary>
    public string QuantityText { get; init; } = string.Empty;

    /// <summary>Single-line variant breakdown shown beneath the
    /// Quantity on the row. It is empty when there is nothing to show.</summary>
    public string BreakdownText { get; init; } = string.Empty;

    /// <summary><c>true</c> when the variant breakdown should be drawn
    /// under the Quantity. Lifted out as a flag so the XAML can bind
    /// to a simple truthy property without a string-empty value
    /// converter.</summary>
    public bool HasBreakdown => BreakdownText.Length > 0;

    /// <summary>Revenue for this row.</summary>
    public decimal Revenue { get; init; }

    /// <summary>Cost for this row.</summary>
    public decimal Cost { get; init; }

    /// <summary>Profit for this row.
    /// Negative when the product was sold at a loss.</summary>
    public decimal Profit { get; init; }

    /// <summary><c>true</c> when the product was sold at a loss.</summary>
    public bool IsLoss => Profit < 0m;
}
