using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace JalneVik.Desktop.ViewModels.Customers;

/// <summary>
/// An open (not fully paid) invoice or purchase order that a payment dialog offers to settle.
/// </summary>
public partial class OpenInvoiceChoice : ObservableObject
{
    public int InvoiceId { get; init; }
    public string InvoiceNumber { get; init; } = string.Empty;
    public DateTime Date { get; init; }
    public decimal Total { get; init; }
    /// <summary>What is still owed on it.</summary>
    public decimal Remaining { get; init; }

    /// <summary>Called after each change of <see cref="IsSelected"/>.</summary>
    public Action? SelectionChanged { get; set; }

    /// <summary>The same callback, under the name the supplier payment dialog sets.</summary>
    public Action? OnSelectionChanged
    {
        get => SelectionChanged;
        set => SelectionChanged = value;
    }

    [ObservableProperty]
    private bool _isSelected;

    partial void OnIsSelectedChanged(bool value) => SelectionChanged?.Invoke();
}
