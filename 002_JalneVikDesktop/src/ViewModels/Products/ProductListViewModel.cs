using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.ViewModels.Promotions;

namespace JalneVik.Desktop.ViewModels.Products;

/// <summary>
/// The products screen: search and filters, read a page at a time (the view asks for the next
/// page near the end of the scroll), and the product form shown over the list for add and edit.
/// Archived products are listed with the archived filter and can be restored from there.
/// </summary>
public partial class ProductListViewModel : ViewModelBase
{
    private const int PageSize = 25;

    private readonly IProductService _productService;
    private readonly ICategoryService _categoryService;
    private readonly IServiceProvider _services;
    private int _page;
    /// <summary>Counts the reloads of the list, so a page asked for before the latest one is not added.</summary>
    private int _loads;

    public ObservableCollection<ProductListItemViewModel> Products { get; } = new();
    public ObservableCollection<Category> Categories { get; } = new();

    [ObservableProperty] private string _searchText = string.Empty;
    [ObservableProperty] private Category? _selectedCategory;
    [ObservableProperty] private bool _lowStockOnly;
    [ObservableProperty] private bool _outOfStockOnly;
    [ObservableProperty] private bool _showArchived;
    [ObservableProperty] private int _totalCount;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoadNextPageCommand))]
    private bool _hasMore;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoadNextPageCommand))]
    private bool _isLoading;

    /// <summary>The product form shown over the list, or null.</summary>
    [ObservableProperty] private AddEditProductViewModel? _editor;

    /// <summary>The discounts (retail and wholesale promotions) of a product, shown over the list, or null.</summary>
    [ObservableProperty] private DiscountViewModel? _discount;

    /// <summary>The products on promotion now, shown over the list, or null.</summary>
    [ObservableProperty] private ActivePromotionsViewModel? _activePromotions;

    public ProductListViewModel(IProductService productService, ICategoryService categoryService, IServiceProvider services)
    {
        _productService = productService;
        _categoryService = categoryService;
        _services = services;
        // The screen reads its data when it is opened; ActivateCommand.ExecutionTask tells when.
        ActivateCommand.Execute(null);
    }

    partial void OnSearchTextChanged(string value) => _ = LoadAsync();
    partial void OnSelectedCategoryChanged(Category? value) => _ = LoadAsync();
    partial void OnLowStockOnlyChanged(bool value) => _ = LoadAsync();
    partial void OnOutOfStockOnlyChanged(bool value) => _ = LoadAsync();
    partial void OnShowArchivedChanged(bool value) => _ = LoadAsync();

    /// <summary>Reads the categories for the filter and the first page.</summary>
    [RelayCommand]
    private async Task ActivateAsync()
    {
        var categories = await _categoryService.GetPathListAsync();
        Categories.Clear();
        foreach (var category in categories) Categories.Add(category);
        await LoadAsync();
    }

    /// <summary>Reads the first page again with the current search and filters.</summary>
    [RelayCommand]
    private async Task LoadAsync()
    {
        _loads++;
        _page = 0;
        Products.Clear();
        HasMore = true;
        await LoadNextPageAsync();
    }

    private bool CanLoadNextPage() => HasMore && !IsLoading;

    [RelayCommand(CanExecute = nameof(CanLoadNextPage))]
    private async Task LoadNextPageAsync()
    {
        IsLoading = true;
        try
        {
            var load = _loads;
            var page = await _productService.QueryProductsAsync(new ProductListQuery
            {
                Search = string.IsNullOrWhiteSpace(SearchText) ? null : SearchText.Trim(),
                Status = ShowArchived ? "Archived" : "Active",
                // Low and out of stock only count products whose stock is tracked, as the dashboard counts them.
                TrackedStockOnly = LowStockOnly || OutOfStockOnly,
                LowStockOnly = LowStockOnly,
                OutOfStockOnly = OutOfStockOnly,
                CategoryId = SelectedCategory?.Id,
                Page = _page + 1,
                PageSize = PageSize
            });
            // A later search or filter reloaded the list; this page's answer came too late.
            if (load != _loads) return;
            _page++;
            foreach (var product in page.Items)
                Products.Add(new ProductListItemViewModel(product) { SequenceNumber = Products.Count + 1 });
            TotalCount = page.TotalCount;
            HasMore = page.Items.Count == PageSize && Products.Count < page.TotalCount;
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Reading the product list failed");
            HasMore = false;
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanAdd))]
    private void Add() => OpenEditor(null);

    /// <summary>The user holds one of the keys the host asks for the same write (RoutePermissions).</summary>
    private bool Allowed(params string[] keys)
        => _services.GetService<IAuthService>() is not { } auth || keys.Any(key => auth.HasPermission(auth.CurrentUser, key));

    private bool CanAdd() => Allowed(JalneVik.Core.Constants.PermissionKeys.ProductAdd);

    private bool CanEdit(ProductListItemViewModel? item) => Allowed(JalneVik.Core.Constants.PermissionKeys.ProductEdit, JalneVik.Core.Constants.PermissionKeys.ProductAdd);

    private bool CanDelete(ProductListItemViewModel? item) => Allowed(JalneVik.Core.Constants.PermissionKeys.ProductDelete);

    private bool CanBreakBulk(ProductListItemViewModel? item) => Allowed(JalneVik.Core.Constants.PermissionKeys.ProductBreakBulk);

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private async Task EditAsync(ProductListItemViewModel? item)
    {
        if (item == null) return;
        // The form edits the stored product with its units and barcodes.
        var product = await _productService.GetByIdAsync(item.Product.Id) ?? item.Product;
        OpenEditor(product);
    }

    /// <summary>Archives a product that sales refer to; one that nothing refers to is removed.</summary>
    [RelayCommand(CanExecute = nameof(CanDelete))]
    private async Task ArchiveAsync(ProductListItemViewModel? item)
    {
        if (item == null) return;
        if (_services.GetService<JalneVik.Desktop.Services.IDialogService>() is { } dialogs && !await dialogs.ShowConfirmationAsync("Delete product", $"Delete {item.Product.Name}?")) return;
        await _productService.DeleteAsync(item.Product.Id);
        await LoadAsync();
    }

    [RelayCommand(CanExecute = nameof(CanDelete))]
    private async Task RestoreAsync(ProductListItemViewModel? item)
    {
        if (item == null) return;
        await _productService.RestoreAsync(item.Product.Id);
        await LoadAsync();
    }

    /// <summary>Opens one sealed sack of a breakable product for the signed-in user.</summary>
    [RelayCommand(CanExecute = nameof(CanBreakBulk))]
    private async Task BreakBulkAsync(ProductListItemViewModel? item)
    {
        if (item == null) return;
        await _productService.BreakBulkAsync(item.Product.Id, _services.GetService<IAuthService>()?.CurrentUser?.Id ?? 0);
        await LoadAsync();
    }

    [RelayCommand]
    private async Task OpenDiscountAsync(ProductListItemViewModel? item)
    {
        if (item == null) return;
        var product = await _productService.GetByIdAsync(item.Product.Id) ?? item.Product;
        var discount = ActivatorUtilities.CreateInstance<DiscountViewModel>(_services, product);
        discount.RequestClose += () =>
        {
            Discount = null;
            _ = LoadAsync();
        };
        Discount = discount;
    }

    [RelayCommand]
    private void OpenActivePromotions()
    {
        var promotions = ActivatorUtilities.CreateInstance<ActivePromotionsViewModel>(_services);
        promotions.RequestClose += () => ActivePromotions = null;
        ActivePromotions = promotions;
    }

    private void OpenEditor(Product? product)
    {
        var editor = product == null
            ? ActivatorUtilities.CreateInstance<AddEditProductViewModel>(_services, (Action<Product>)OnProductCreated, (Action)CloseEditor)
            : ActivatorUtilities.CreateInstance<AddEditProductViewModel>(_services, product, (Action<Product>)OnProductCreated, (Action)CloseEditor);
        editor.NavigateBackAction = CloseEditor;
        Editor = editor;
    }

    private void OnProductCreated(Product product) => CloseEditor();

    [RelayCommand]
    private void CloseEditor()
    {
        Editor = null;
        _ = LoadAsync();
    }
}
