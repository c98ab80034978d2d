/*
 * Edits one service-order line, which is either a stock part (ProductId set) or a service whose
 * materials list can be filled from DefaultMaterials or built up through product search. Edits to
 * quantity, price or materials raise derived-property notifications and then call the owner's
 * changed callback. Stock checks go through the owner-supplied CanAddMaterial and StockIncreased
 * delegates. StockUsage reports what the line draws from stock, and ToEntity turns the line back
 * into a ServiceOrderLine.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using Serilog;

namespace JalneVik.Desktop.ViewModels.ServiceOrders;

public partial class OrderLineViewModel : ObservableObject
{
    private readonly Action<OrderLineViewModel> _remove;
    private readonly Action _changed;
    /// <summary>
    /// Resolved from the app's service provider when the object is created; when it is null,
    /// material search returns no results.
    /// </summary>
    private readonly IProductService? _productService =
        App.Services?.GetService(typeof(IProductService)) as IProductService;
    private IReadOnlyList<OrderOptionPart> _defaultMaterials = Array.Empty<OrderOptionPart>();

    public OrderLineViewModel(Action<OrderLineViewModel> remove, Action changed,
        ServiceOrderLine? source = null)
    {
        _remove = remove;
        _changed = changed;
        if (source is null) return;
        Id = source.Id;
        ServiceItemId = source.ServiceItemId;
        ProductId = source.ProductId;
        // Backing fields are assigned directly so loading a line runs no change handlers: no owner
        // callback and no stock-increase check. The "0.####" invariant format keeps up to four
        // decimals, so 2.50 becomes "2.5".
        _name = source.Name;
        _quantityText = source.Quantity.ToString("0.####", CultureInfo.InvariantCulture);
        _unitPriceText = source.UnitPrice.ToString("0.####", CultureInfo.InvariantCulture);
        // A missing worker is held as 0, and ToEntity maps 0 back to null.
        _workerId = source.WorkerId ?? 0;
        MaterialsSet = source.MaterialsSet;
        foreach (var material in source.Materials)
            Materials.Add(NewMaterial(material.ProductId,
                material.ProductName ?? $"#{material.ProductId}",
                material.Quantity, material.UnitPrice));
    }

    public int Id { get; set; }
    public int? ServiceItemId { get; set; }
    public int? ProductId { get; set; }
    public bool IsPart => ProductId.HasValue;
    public bool CanHaveMaterials => !ProductId.HasValue;

    /// <summary>True once materials were auto-filled or edited, meaning no
    /// further auto-filling should happen (a cleaned-out list stays empty).</summary>
    public bool MaterialsSet { get; set; }

    public IReadOnlyList<OrderOptionPart> DefaultMaterials
    {
        get => _defaultMaterials;
        set => _defaultMaterials = value;
    }

    public ObservableCollection<OrderMaterialRowViewModel> Materials { get; } = new();

    [NotifyPropertyChangedFor(nameof(MaterialsToggleText))]
    [ObservableProperty]
    private bool _isMaterialsOpen;

    public string MaterialsToggleText => string.Format(Loc.Tr("line_materials_count"), Materials.Count);

    public decimal MaterialsTotal => Math.Round(Materials.Sum(m => m.Total), 2);
    public string MaterialsTotalDisplay => $"{MaterialsTotal:0.##}";
    public bool HasMaterialsTotal => MaterialsTotal > 0;

    [ObservableProperty]
    private string _materialSearch = string.Empty;

    [ObservableProperty] private bool _hasMaterialResults;
    public ObservableCollection<OrderPartOption> MaterialResults { get; } = new();

    /// <summary>
    /// Asked before a product not already in the list is added. If the result is false, the add is
    /// dropped and the search box is cleared.
    /// </summary>
    public Func<int, Task<bool>>? CanAddMaterial { get; set; }

    /// <summary>
    /// Given the product ids whose usage is about to grow. A false result rejects the increase.
    /// </summary>
    public Func<IReadOnlyList<int>, bool>? StockIncreased { get; set; }

    /// <summary>
    /// Each row's stock check passes its own single id to StockIncreased, and is accepted when no
    /// handler is set.
    /// </summary>
    private OrderMaterialRowViewModel NewMaterial(int productId, string name, decimal quantity,
        decimal unitPrice) => new(RemoveMaterial, productId, name, quantity, unitPrice, Changed,
            productId2 => StockIncreased?.Invoke(new[] { productId2 }) ?? true);

    /// <summary>(product, quantity) pairs the line takes from stock.</summary>
    public IEnumerable<(int ProductId, decimal Quantity)> StockUsage()
    {
        // Checked in order: a part uses its own quantity, a service with set materials uses that
        // list as is, and a service item otherwise uses its defaults scaled by line quantity. For
        // example, a default of 2 on a line of 3 gives 6. Any other line uses nothing.
        if (ProductId is { } productId)
            return new[] { (productId, Quantity) };
        if (MaterialsSet)
            return Materials.Select(m => (m.ProductId, m.Quantity));
        return ServiceItemId is { } itemId
            ? DefaultMaterials.Select(MaterialDeduction)
            : Enumerable.Empty<(int, decimal)>();
    }

    [RelayCommand]
    private void ToggleMaterials()
    {
        // The first opening fills defaults, so a list the user later clears stays empty.
        if (!MaterialsSet)
            FillDefaultMaterials();
        IsMaterialsOpen = !IsMaterialsOpen;
    }

    public void FillDefaultMaterials()
    {
        MaterialsSet = true;
        if (Materials.Count == 0)
        {
            // An unparsable or zero quantity counts as 1, so the defaults are added at their base
            // amounts.
            var multiplier = Quantity > 0 ? Quantity : 1;
            foreach (var material in DefaultMaterials)
                Materials.Add(NewMaterial(material.ProductId, material.Name,
                    material.Quantity * multiplier, material.Price));
        }
        OnPropertyChanged(nameof(Materials));
        Changed();
    }

    partial void OnMaterialSearchChanged(string value) => _ = SearchMaterialsAsync(value);

    private async Task SearchMaterialsAsync(string search)
    {
        MaterialResults.Clear();
        HasMaterialResults = false;
        if (_productService is null || search.Trim().Length < 1) return;
        try
        {
            var results = await _productService.SearchAsync(search.Trim(), take: 8);
            // The search text may have changed during the await. Results for older text are
            // dropped so they can't overwrite newer ones.
            if (!string.Equals(search, MaterialSearch, StringComparison.Ordinal)) return;
            // Filters out products with a "time" unit or a "ServiceOption" reference. Stock is
            // shown as "∞" for products that don't track stock.
            foreach (var product in results.Where(p => p.BaseUnitName != "time" && p.Reference != "ServiceOption").Take(8))
                MaterialResults.Add(new OrderPartOption(product.Id, product.Name, product.EffectiveRetailPrice,
                    product.TrackStock ? $"{product.Quantity:0.####}" : "∞"));
            HasMaterialResults = MaterialResults.Count > 0;
        }
        catch (Exception ex) { Log.Warning(ex, "Material lookup failed"); }
    }

    [RelayCommand]
    private async Task AddMaterialAsync(OrderPartOption? option)
    {
        if (option is null) return;
        // A product already in the list is not added again; the call only marks materials as set
        // and clears the search.
        var changed = !Materials.Any(m => m.ProductId == option.Id);
        if (changed && CanAddMaterial is { } canAdd && !await canAdd(option.Id))
        {
            MaterialSearch = string.Empty;
            return;
        }
        MaterialsSet = true;
        // Presence is checked again because the list can change while CanAddMaterial is awaited.
        if (changed && !Materials.Any(m => m.ProductId == option.Id))
            Materials.Add(NewMaterial(option.Id, option.Name, 1, option.Price));
        MaterialSearch = string.Empty;
        OnPropertyChanged(nameof(Materials));
        Changed();
    }

    /// <summary>
    /// Raises the derived material properties before telling the owner, so the owner sees updated
    /// totals.
    /// </summary>
    private void Changed()
    {
        OnPropertyChanged(nameof(MaterialsToggleText));
        OnPropertyChanged(nameof(MaterialsTotalDisplay));
        OnPropertyChanged(nameof(HasMaterialsTotal));
        _changed();
    }

    private void RemoveMaterial(OrderMaterialRowViewModel material)
    {
        Materials.Remove(material);
        OnPropertyChanged(nameof(Materials));
        Changed();
    }

    [ObservableProperty]
    private string _name = string.Empty;

    [NotifyPropertyChangedFor(nameof(LineTotalDisplay))]
    [ObservableProperty]
    private string _quantityText = "1";

    [NotifyPropertyChangedFor(nameof(LineTotalDisplay))]
    [ObservableProperty]
    private string _unitPriceText = "0";

    public decimal Quantity
    {
        // Text that can't be parsed counts as 0, which also makes LineTotal 0.
        get => DecimalParser.TryParse(QuantityText) ?? 0;
    }

    public decimal UnitPrice
    {
        get => DecimalParser.TryParse(UnitPriceText) ?? 0;
    }

    public decimal LineTotal => Math.Round(Quantity * UnitPrice, 2);
    public string LineTotalDisplay => $"{LineTotal:0.##}";

    /// <summary>Puts the previous quantity back on the UI thread.</summary>
    private void RevertInvalid(string value)
        => Dispatcher.UIThread.Post(() => QuantityText = value);

    /// <summary>
    /// Runs on every quantity edit, including the value written back by RevertInvalid.
    /// </summary>
    partial void OnQuantityTextChanged(string value) => _changed();

    /// <summary>Reverts a quantity increase that the available stock can't cover.</summary>
    partial void OnQuantityTextChanged(string? oldValue, string value)
    {
        // Only increases are checked; decreases and equal values pass.
        if (StockIncreased is null
            || Quantity <= (DecimalParser.TryParse(oldValue ?? string.Empty) ?? 0)) return;
        // A service with set materials takes its stock from the material rows, not from the line
        // quantity, so raising the quantity takes no extra stock.
        if (ProductId is null && MaterialsSet) return;
        var ids = StockUsage().Select(u => u.ProductId).Distinct().ToList();
        if (ids.Count == 0 || StockIncreased(ids)) return;
        // The revert is posted rather than assigned directly, because this handler runs in the
        // middle of the property setter. A missing old value reverts to "0".
        RevertInvalid(oldValue ?? "0");
    }

    /// <summary>
    /// Scales a default material by the current line quantity; for example, 0.5 per unit on a line
    /// of 4 gives 2.
    /// </summary>
    private (int ProductId, decimal Order) MaterialDeduction(OrderOptionPart m)
        => (m.ProductId, m.Quantity * Quantity);

    [RelayCommand]
    private void Remove() => _remove(this);

    partial void OnUnitPriceTextChanged(string value) => _changed();

    [ObservableProperty]
    private int _workerId;

    /// <summary>
    /// Materials are saved only for service lines whose materials are set. Parts, and service lines
    /// still on their defaults, save an empty list and MaterialsSet false, and the name is trimmed.
    /// </summary>
    public ServiceOrderLine ToEntity() => new()
    {
        Id = Id,
        ServiceItemId = ServiceItemId,
        ProductId = ProductId,
        Name = (Name ?? string.Empty).Trim(),
        Quantity = Quantity,
        UnitPrice = UnitPrice,
        WorkerId = WorkerId == 0 ? null : WorkerId,
        MaterialsSet = MaterialsSet && ProductId is null,
        Materials = ProductId is not null || !MaterialsSet
            ? new List<ServiceOrderMaterial>()
            : Materials.Select(m => new ServiceOrderMaterial
            {
                ProductId = m.ProductId,
                Quantity = m.Quantity,
                UnitPrice = m.UnitPrice,
                ProductName = m.ProductName
            }).ToList()
    };
}
