using System;
using System.Globalization;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.ViewModels.POS;

/// <summary>
/// A way to sell the staged product: by piece, by weight, by box or in one of its packings.
/// </summary>
public sealed class PosUnitOption
{
    public string Name { get; init; } = string.Empty;
    public UnitType UnitType { get; init; }
    /// <summary>The packing (ProductUnit) this option sells in, or null for the base unit.</summary>
    public int? UnitId { get; init; }
    public bool IsSelected { get; set; }
}

/// <summary>
/// A parked (suspended) sale as the list on the POS shows it.
/// </summary>
public sealed class SuspendedInvoiceSummary
{
    public SuspendedInvoice Invoice { get; init; } = null!;
    /// <summary>1-based position in the list.</summary>
    public int Index { get; init; }
    public int? OrderNumber { get; init; }
    public int? TableId { get; init; }
    public string? TableName { get; init; }
    public DateTime SuspendedAtLocal { get; init; }
    public int ItemCount { get; init; }
    public decimal Total { get; init; }
    public string CustomerName { get; init; } = string.Empty;

    public bool HasOrderNumber => OrderNumber.HasValue;
    public string OrderNumberText => OrderNumber.HasValue ? "#" + OrderNumber.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
    public string TotalText => Total.ToString("0.00", CultureInfo.InvariantCulture);
    public string SuspendedAtText => SuspendedAtLocal.ToString("HH:mm", CultureInfo.InvariantCulture);
}

/// <summary>
/// Where a table of the picker stands when the picker is built.
/// </summary>
public enum PickerTableState
{
    Free,
    Occupied,
    Current
}
