/*
 * Holds one init-only row of sold-product figures for the analytics grid, with the source DTO kept
 * alongside its preformatted text. The builder sets every value when it creates the row, and
 * nothing here formats or sums. Only the two read-only flags are derived, one from the breakdown
 * text and one from the profit value.
 */
using JalneVik.Application.DTOs;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

/// <summary>
/// Display row for the sold-products DataGrid. Pre-pivots the DTO's
/// <see cref="SoldProductDto.QuantitiesByUnit"/> dictionary into a single
/// formatted "BREAKDOWN" string so the grid can render one column for it
/// without needing custom cell templates.
/// </summary>
public sealed class SoldProductRow
{
    /// <summary>Original DTO the row was built from.</summary>
    public SoldProductDto Source { get; init; } = new();

    /// <summary>
    /// Text properties default to an empty string, so the grid never sees null when the builder
    /// leaves one unset.
    /// </summary>
    public string Name { get; init; } = string.Empty;
    public string Category { get; init; } = string.Empty;

    /// <summary>Sort-friendly canonical quantity (sum of all units) — flat
    /// number for the QUANTITY column.</summary>
    public string QuantityText { get; init; } = string.Empty;

    /// <summary>Multi-line, human-readable per-unit breakdown for the
    /// BREAKDOWN column. Empty when the product has only one unit bucket
    /// (i.e. QuantityText already says everything).</summary>
    public string BreakdownText { get; init; } = string.Empty;

    /// <summary>
    /// Evaluated on every read from the text's length. A row whose breakdown was never set
    /// therefore reports false.
    /// </summary>
    public bool HasBreakdown => BreakdownText.Length > 0;

    public decimal Revenue { get; init; }
    public decimal Cost { get; init; }
    /// <summary>
    /// Profit is set on its own rather than computed from Revenue minus Cost, so IsLoss reflects
    /// only the value supplied here. A profit of exactly 0m does not count as a loss.
    /// </summary>
    public decimal Profit { get; init; }

    /// <summary>True when profit went negative. Drives the loss-highlight
    /// brush on the profit text-block.</summary>
    public bool IsLoss => Profit < 0m;
}
