using System.Globalization;

using Avalonia.Media;
using Avalonia.Threading;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

/// <summary>One service category's id and name, for a resource line's product picker. Mirrors
/// <see cref="SparePartCategoryOption"/> — a small record, not the entity, so the picker never
/// writes back into the cached list.</summary>
public sealed record ServiceCategoryOption(int Id, string Name);

/// <summary>
/// A row in the service-resources editor — one spare part and its planned quantity.
/// Holds the quantity as text so the operator can type a half part; <see cref="Quantity"/> is what
/// gets saved.
/// </summary>
public partial class ServiceResourceRowViewModel : ObservableObject
{
    /// <summary>
    /// Supplied by the owning editor, so a row can take itself out of the list without holding the
    /// list.
    /// </summary>
    private readonly Action<ServiceResourceRowViewModel> _remove;

    [ObservableProperty] private string _quantityText;

    public ServiceResourceRowViewModel(Action<ServiceResourceRowViewModel> remove, int productId, string productName, decimal quantity)
    {
        _remove = remove;
        ProductId = productId;
        ProductName = productName;
        // "0.###" shows 2.5 as "2.5" and 3 as "3", but rounds past three decimals: 1.23456 shows
        // as "1.235", and that is what Quantity reads back if left unedited.
        _quantityText = quantity.ToString("0.###", CultureInfo.InvariantCulture);
    }

    public int ProductId { get; }
    /// <summary>The product's name, for the grid's read-only column.</summary>
    public string ProductName { get; }
    /// <summary>The typed Quantity — blank or unparseable reads back as zero.</summary>
    public decimal Quantity => LocalText.ParseNumber(QuantityText) ?? 0m;

    [RelayCommand]
    private void Remove() => _remove(this);
}
