/*
 * Builds a pending purchase order on screen. InitializeAsync fills the supplier list. Typing runs
 * a product search, and picking a result adds a line that starts at the product's purchase price
 * and begins loading its variants. Adding or removing a line, or any change to a line, recomputes
 * the total. Saving needs a supplier and at least one line; it resolves each line's variant,
 * stores the order, then clears the lines and notes. A failure leaves the lines in place and shows
 * the exception's message.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.ViewModels.Products;

namespace JalneVik.Desktop.ViewModels.PurchaseOrders;

/// <summary>
/// The new purchase order page: pick a supplier, find products and add them as lines, then save
/// the order as pending.
/// </summary>
public partial class CreatePurchaseOrderViewModel : ViewModelBase
{
    private readonly IPurchaseOrderService _purchaseOrderService;
    private readonly ISupplierService _supplierService;
    private readonly IProductService _productService;
    private readonly IAuthService _authService;
    private readonly IProductVariantService _variantService;

    /// <summary>Raised after a line is added, so the view can focus it.</summary>
    public event Action<PurchaseOrderItemViewModel>? ItemAddedToOrder;

    /// <summary>Raised when the product search box should take the focus.</summary>
    public event Action? FocusProductSearchRequested;

    /// <summary>Raised after the order is saved.</summary>
    public event Action<PurchaseOrder>? OrderSaved;

    public ObservableCollection<Supplier> Suppliers { get; } = new();
    public ObservableCollection<PurchaseOrderItemViewModel> Items { get; } = new();
    public ObservableCollection<ProductListItemViewModel> SearchResults { get; } = new();

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveOrderCommand))]
    private Supplier? _selectedSupplier;

    [ObservableProperty]
    private string _productSearchText = string.Empty;

    [ObservableProperty]
    private string? _notes;

    [ObservableProperty]
    private decimal _totalAmount;

    [ObservableProperty]
    private bool _isProductFormOpen;

    [ObservableProperty]
    private string? _errorMessage;

    public CreatePurchaseOrderViewModel(IPurchaseOrderService purchaseOrderService, ISupplierService supplierService,
        IProductService productService, IAuthService authService, IProductVariantService variantService)
    {
        _purchaseOrderService = purchaseOrderService;
        _supplierService = supplierService;
        _productService = productService;
        _authService = authService;
        _variantService = variantService;
    }

    public async Task InitializeAsync()
    {
        Suppliers.Clear();
        foreach (var s in await _supplierService.GetAllAsync()) Suppliers.Add(s);
    }

    /// <summary>
    /// Runs on every change and is not awaited, so searches for successive keystrokes can overlap.
    /// SearchProductsAsync drops the stale ones.
    /// </summary>
    partial void OnProductSearchTextChanged(string value) => _ = SearchProductsAsync(value);

    private async Task SearchProductsAsync(string term)
    {
        // Clears before anything else, so a blank term leaves the list empty and makes no service
        // call.
        SearchResults.Clear();
        if (string.IsNullOrWhiteSpace(term)) return;
        var found = await _productService.SearchAsync(term.Trim(), take: 20);
        // A later keystroke's search fills the list; this one's answer came too late.
        if (term != ProductSearchText) return;
        foreach (var p in found)
            SearchResults.Add(new ProductListItemViewModel(p));
    }

    [RelayCommand]
    private void PickSearchResult(ProductListItemViewModel? result)
    {
        if (result?.Product == null) return;
        var item = new PurchaseOrderItemViewModel(result.Product) { UnitCost = result.Product.PurchasePrice };
        // Any property change of the line recomputes TotalAmount, so edits on the line show in the
        // total at once.
        item.PropertyChanged += (_, _) => Recalculate();
        Items.Add(item);
        // Variant loading is not awaited here. SaveOrderAsync resolves each line's variant before
        // building the entity.
        _ = item.BeginVariantLoadAsync(null);
        // Clearing the text fires OnProductSearchTextChanged, which empties the results.
        ProductSearchText = string.Empty;
        Recalculate();
        // Items has no link to the save command's CanExecute, so its state is refreshed by hand
        // after each add or removal.
        SaveOrderCommand.NotifyCanExecuteChanged();
        ItemAddedToOrder?.Invoke(item);
    }

    [RelayCommand]
    private void RemoveItem(PurchaseOrderItemViewModel? item)
    {
        if (item == null) return;
        Items.Remove(item);
        Recalculate();
        SaveOrderCommand.NotifyCanExecuteChanged();
        FocusProductSearchRequested?.Invoke();
    }

    [RelayCommand]
    private void Recalculate() => TotalAmount = Items.Sum(i => i.Total);

    private bool CanSaveOrder() => SelectedSupplier != null && Items.Count > 0;

    [RelayCommand(CanExecute = nameof(CanSaveOrder))]
    private async Task SaveOrderAsync()
    {
        ErrorMessage = null;
        try
        {
            // Lines are resolved one at a time, in order. If one throws, nothing is saved and the
            // catch shows the message.
            foreach (var item in Items) await item.ResolveVariantAsync(_variantService);
            // The total is summed again from the lines instead of being read from TotalAmount.
            // UserId is 0 when no user is signed in.
            var order = new PurchaseOrder
            {
                SupplierId = SelectedSupplier!.Id,
                UserId = _authService.CurrentUser?.Id ?? 0,
                OrderDate = DateTime.UtcNow,
                Status = PurchaseOrderStatus.Pending,
                Notes = Notes,
                Items = Items.Select(i => i.ToEntity()).ToList(),
                Total = Items.Sum(i => i.Total)
            };
            var saved = await _purchaseOrderService.CreateAsync(order);
            // This reset runs only after CreateAsync returns, so a failed save keeps the lines for
            // another try. Recalculate then brings the total to 0.
            Items.Clear();
            Notes = null;
            Recalculate();
            OrderSaved?.Invoke(saved);
            FocusProductSearchRequested?.Invoke();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
    }
}
