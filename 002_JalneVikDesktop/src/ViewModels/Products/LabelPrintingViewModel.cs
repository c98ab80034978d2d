/*
 * A view model for the label-printing screen that lists active products page by page and opens a
 * dialog for printing variant labels. The constructor builds the sort options, creates the variant
 * filter and print dialog, and starts loading the filter lists and the saved settings in the
 * background. Loading the settings sets the price type, marks the model initialized, then loads
 * the first page. Search, filter and sort changes go through a 150 ms debounce. Its load discards
 * responses from superseded searches. Bound collections and properties are only changed through
 * the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Catalog;

namespace JalneVik.Desktop.ViewModels.Products;

public partial class LabelPrintingViewModel : ViewModelBase
{
    private readonly ILocalizationService? _localizationService;
    private readonly IProductService _productService;
    private readonly IHardwarePrintingService _printingService;
    private readonly IDialogService _dialogService;
    private readonly ISettingsService _settingsService;
    /// <summary>
    /// Resolved from the global service container rather than injected. When it is unavailable, the
    /// category option list stays empty and no category is sent in queries.
    /// </summary>
    private readonly ICategoryService? _categoryService = App.Services?.GetService(typeof(ICategoryService)) as ICategoryService;
    // Null on the standard (non-variant) build, where the brand filter is hidden.
    private readonly IClothingCatalogService? _catalogService = App.Services?.GetService(typeof(IClothingCatalogService)) as IClothingCatalogService;
    /// <summary>
    /// When this is null, clicking a product and printing the last received order both return
    /// without doing anything.
    /// </summary>
    private readonly IProductVariantService? _variantService = App.Services?.GetService(typeof(IProductVariantService)) as IProductVariantService;

    /// <summary>
    /// Falls back to the key itself when there is no localization service or it returns null, so
    /// labels never end up null.
    /// </summary>
    private string Localize(string key) => _localizationService?.Get(key) ?? key;

    [ObservableProperty]
    private string _searchText = string.Empty;

    [ObservableProperty]
    private ObservableCollection<ProductViewModel> _products = new();

    [ObservableProperty]
    private bool _isPrinting;

    /// <summary>
    /// Starts as Suffix until LoadSettingsAsync applies the persisted value.
    /// </summary>
    [ObservableProperty]
    private string _globalPriceType = ProductListPriceOptions.Suffix;

    [ObservableProperty]
    private bool _isLabelPrinterConfigured;

    /// <summary>
    /// Both flags read the same feature switch. This one gates the brand sort option and brand
    /// loading, while IsClothing gates the size and colour query fields.
    /// </summary>
    public bool ShowBrandFilter => BusinessFeatures.Instance.UsesVariants;
    public bool IsClothing => BusinessFeatures.Instance.UsesVariants;
    public JalneVik.Desktop.ViewModels.Catalog.VariantListFilter VariantFilter { get; private set; }
    public VariantPrintViewModel Variants { get; private set; }

    private const int PageSize = 25;
    /// <summary>
    /// Holds the token for the pending debounced load. It is replaced on every schedule, so only
    /// the most recent request can survive its delay.
    /// </summary>
    private CancellationTokenSource? _loadCancellationTokenSource;
    private int _currentPage = 1;
    /// <summary>
    /// Recomputed after each page. LoadNextPage refuses to fetch once it is false.
    /// </summary>
    private bool _hasMorePages = true;
    private int _totalCount;
    // Incremented on each new search; a slow older response is dropped instead of mixing old products into the new search.
    private int _requestVersion;
    // Suppresses autosave and filter-triggered reloads until the persisted settings are applied at startup.
    private bool _initialized;

    [ObservableProperty]
    private ProductListViewModel.FilterOptionItem? _selectedCategoryFilter;

    [ObservableProperty]
    private ProductListViewModel.FilterOptionItem? _selectedBrandFilter;

    public ObservableCollection<ProductListViewModel.FilterOptionItem> CategoryFilterOptions { get; } = new();
    public ObservableCollection<ProductListViewModel.FilterOptionItem> BrandFilterOptions { get; } = new();

    [ObservableProperty]
    private string _resultCountText = string.Empty;

    /// <summary>
    /// Computed, so the change handlers raise it manually. Example: a chosen category, brand "All"
    /// and two variant filters give 1 + 0 + 2 = 3.
    /// </summary>
    public int ActiveFilterCount =>
        (SelectedCategoryFilter != null && SelectedCategoryFilter.Value != EanKeys.All ? 1 : 0) +
        (SelectedBrandFilter != null && SelectedBrandFilter.Value != EanKeys.All ? 1 : 0) +
        VariantFilter.ActiveCount;

    public ObservableCollection<SortOption> AvailableSortOptions { get; } = new();
    public ObservableCollection<ActiveSort> ActiveSorts { get; } = new();

    public LabelPrintingViewModel(IProductService productService, IHardwarePrintingService printingService, 
        IDialogService dialogService, ISettingsService settingsService, ILocalizationService localizationService)
    {
        _localizationService = localizationService;
        _productService = productService;
        _printingService = printingService;
        _dialogService = dialogService;
        _settingsService = settingsService;

        // Must run before any filter handler fires, because it creates VariantFilter, which
        // OnSelectedCategoryFilterChanged and BuildQuery use.
        InitializeSorts();

        // Fire-and-forget on the thread pool; failures are logged inside LoadSettingsAsync.
        _ = Task.Run(LoadSettingsAsync);
    }

    partial void OnSearchTextChanged(string value)
    {
        // Unlike the filter handlers, this schedules a reload even before initialization has
        // finished.
        SchedulePageLoad();
    }

    private async Task LoadSettingsAsync()
    {
        try
        {
            var savedPriceType = await _settingsService.GetSettingAsync<string>("LabelPrinting_GlobalPriceType", ProductListPriceOptions.Suffix);
            var testPrinter = await _settingsService.GetSettingAsync<string>("LabelPrinting_TestPrinter", string.Empty);

            // _initialized is set after GlobalPriceType so that applying the saved value does not
            // trigger OnGlobalPriceTypeChanged to save it again.
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                GlobalPriceType = savedPriceType ?? ProductListPriceOptions.Suffix;
                IsLabelPrinterConfigured = !string.IsNullOrEmpty(testPrinter);
                _initialized = true;
            });

            // The first page is requested only after the flag is set, so it uses the restored
            // price type.
            await LoadFirstPageAsync();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to load label printing settings.");
        }
    }

    private async Task LoadFirstPageAsync()
    {
        await LoadProductsAsync(true);
    }

    partial void OnGlobalPriceTypeChanged(string value)
    {
        // Rows already shown are updated immediately, even before initialization, so their
        // displayed price matches the selection.
        foreach (var product in Products)
        {
            product.UpdatePriceType(value);
        }

        if (!_initialized)
            return;

        // Saving runs off the UI thread and is skipped until the persisted value has been applied.
        _ = Task.Run(() => SaveSettingsAsync(value));
    }

    private async Task SaveSettingsAsync(string priceType)
    {
        try
        {
            await _settingsService.SetSettingAsync("LabelPrinting_GlobalPriceType", priceType);
            // The category filter is written only as part of a price type save, not when the
            // category itself changes.
            var categoryFilter = SelectedCategoryFilter;
            if (categoryFilter != null)
                await _settingsService.SetSettingAsync("LabelPrinting_FilterCategoryId", categoryFilter.Value);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to save label printing settings.");
        }
    }

    partial void OnSelectedCategoryFilterChanged(ProductListViewModel.FilterOptionItem? value)
    {
        OnPropertyChanged(nameof(ActiveFilterCount));
        // A value that does not parse as an integer, such as the "All" entry, clears the variant
        // filter's category by passing null.
        VariantFilter.SetCategoryAsync(value != null && int.TryParse(value.Value, out var categoryId) ? categoryId : null);
        if (_initialized)
            SchedulePageLoad();
    }

    partial void OnSelectedBrandFilterChanged(ProductListViewModel.FilterOptionItem? value)
    {
        OnPropertyChanged(nameof(ActiveFilterCount));
        if (_initialized)
            SchedulePageLoad();
    }

    [RelayCommand]
    private void AddSort(SortOption option)
    {
        // A key that is already active is ignored. New sorts start ascending and are appended, so
        // they come last in the query's sort list.
        if (ActiveSorts.Any(s => s.SortOption.Key == option.Key))
            return;
        ActiveSorts.Add(new ActiveSort(option, SortDirection.Ascending));
        SchedulePageLoad();
    }

    [RelayCommand]
    private void RemoveSort(ActiveSort sort)
    {
        ActiveSorts.Remove(sort);
        SchedulePageLoad();
    }

    [RelayCommand]
    private void ToggleSort(ActiveSort sort)
    {
        sort.ToggleDirection();
        SchedulePageLoad();
    }

    /// <summary>
    /// Besides the sort options, creates the variant filter, the variant print dialog model and
    /// starts the filter load. The brand sort exists only when variants are used.
    /// </summary>
    private void InitializeSorts()
    {
        AvailableSortOptions.Add(new SortOption { Key = EanKeys.Name, DisplayName = Localize("IDS_SORT_NAME") });
        AvailableSortOptions.Add(new SortOption { Key = EanKeys.EanCode, DisplayName = Localize("ProductPage_SortEans") });
        AvailableSortOptions.Add(new SortOption { Key = EanKeys.IsService, DisplayName = Localize("IDS_SORT_TYPE") });
        AvailableSortOptions.Add(new SortOption { Key = EanKeys.SalePrice, DisplayName = Localize("IDS_SORT_PRICE") });
        if (ShowBrandFilter)
        {
            AvailableSortOptions.Add(new SortOption { Key = EanKeys.BrandId, DisplayName = Localize("ProductPage_SortBrand") });
        }

        // Invoked whenever the variant filter changes. It refreshes the count and, once
        // initialized, schedules a reload.
        VariantFilter = new JalneVik.Desktop.ViewModels.Catalog.VariantListFilter(() =>
        {
            OnPropertyChanged(nameof(ActiveFilterCount));
            if (_initialized)
                SchedulePageLoad();
        });
        Variants = new VariantPrintViewModel(_printingService, _dialogService, _localizationService);
        // Not awaited; LoadFiltersAsync logs its own failures.
        _ = LoadFiltersAsync();
    }

    [RelayCommand]
    private void ClearFilters()
    {
        // Index 0 is the "All" entry added by LoadFiltersAsync. The count checks cover the case
        // where the lists have not loaded yet or failed.
        if (CategoryFilterOptions.Count > 0)
        {
            SelectedCategoryFilter = CategoryFilterOptions[0];
        }

        if (BrandFilterOptions.Count > 0)
        {
            SelectedBrandFilter = BrandFilterOptions[0];
        }

        VariantFilter.Reset();
        ActiveSorts.Clear();
        // Setting the selections above may already schedule loads. This call cancels those pending
        // loads, so the debounce collapses them into one.
        SchedulePageLoad();
    }

    /// <summary>
    /// Always asks for active products only. A category or brand value that is not numeric, such as
    /// "All", leaves that filter unset.
    /// </summary>
    private ProductListQuery BuildQuery(string searchTerm, int page)
    {
        var query = new ProductListQuery
        {
            Page = page,
            PageSize = PageSize,
            Status = EanKeys.Active,
            Search = searchTerm
        };

        if (SelectedCategoryFilter != null && int.TryParse(SelectedCategoryFilter.Value, out var catId))
        {
            query.CategoryId = catId;
        }

        if (SelectedBrandFilter != null && int.TryParse(SelectedBrandFilter.Value, out var brandId))
        {
            query.BrandId = brandId;
        }

        // Keeps the order of ActiveSorts, mapping each direction to a Descending flag.
        query.Sorts = ActiveSorts.Select(s => new ProductSort
        {
            Key = s.SortOption.Key,
            Descending = s.Direction == SortDirection.Descending
        }).ToList();

        // Size/colour filter the parent query only on the variant build; on the standard build they're never sent.
        if (IsClothing)
        {
            query.SizeIds = VariantFilter.SelectedSizeIds;
            query.ColorId = VariantFilter.SelectedColorId;
        }

        return query;
    }

    private void UpdateResultCountText()
    {
        // The localized format string receives the total match count from the last accepted
        // response, not the number of loaded rows.
        ResultCountText = string.Format(Localize("IDS_RESULT_COUNT"), _totalCount);
    }

    private async Task LoadFiltersAsync()
    {
        try
        {
            if (_categoryService is not null)
            {
                // Categories are fetched first. If this throws, the brand and variant filter loads
                // below are skipped and the error is logged.
                var categories = await _categoryService.GetAllAsync();
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    CategoryFilterOptions.Clear();
                    CategoryFilterOptions.Add(new ProductListViewModel.FilterOptionItem(Localize("IDS_LABEL_ALL"), EanKeys.All, EanKeys.AllValues));
                    foreach (var c in categories)
                    {
                        CategoryFilterOptions.Add(new ProductListViewModel.FilterOptionItem(c.PathDisplay, c.Id.ToString(), EanKeys.CategoryIds));
                    }
                    // Selecting "All" runs OnSelectedCategoryFilterChanged. That schedules a
                    // reload only if settings have already been applied.
                    SelectedCategoryFilter = CategoryFilterOptions[0];
                });
            }

            // Brands need both the variant feature and an available catalog service; otherwise the
            // brand list stays empty.
            if (ShowBrandFilter && _catalogService is not null)
            {
                var brands = await _catalogService.GetBrandsAsync(true);
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    BrandFilterOptions.Clear();
                    BrandFilterOptions.Add(new ProductListViewModel.FilterOptionItem(Localize("IDS_LABEL_ALL"), EanKeys.All, EanKeys.AllValues));
                    foreach (var b in brands)
                    {
                        BrandFilterOptions.Add(new ProductListViewModel.FilterOptionItem(b.Name, b.Id.ToString(), EanKeys.BrandIds));
                    }
                    SelectedBrandFilter = BrandFilterOptions[0];
                });
            }

            // The variant filter's own options load last, after both option lists are filled.
            await VariantFilter.LoadAsync();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to load filters for label printing.");
        }
    }

    private void SchedulePageLoad()
    {
        // Cancelling only stops a load still in its delay. A load already past the delay runs to
        // completion and is dropped later through the version check.
        _loadCancellationTokenSource?.Cancel();
        _loadCancellationTokenSource = new CancellationTokenSource();
        var token = _loadCancellationTokenSource.Token;

        _ = Task.Run(async () => 
        {
            try
            {
                // Task.Delay throws TaskCanceledException when the token is cancelled. The catch
                // below swallows it because supersession is expected.
                await Task.Delay(150, token);
                if (!token.IsCancellationRequested)
                {
                    await LoadProductsAsync(true);
                }
            }
            catch (TaskCanceledException) 
            {
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to execute scheduled page load.");
            }
        });
    }

    private async Task LoadProductsAsync(bool reset = false)
    {
        // A reset restarts paging at page 1 and assumes more pages until the response says
        // otherwise.
        if (reset)
        {
            _currentPage = 1;
            _hasMorePages = true;
        }

        try
        {
            // Inputs are captured before any await so the query reflects the state at the moment
            // the load started.
            var rawSearchText = SearchText;
            var priceType = GlobalPriceType;
            var page = _currentPage;

            // The term is trimmed and upper-cased. A blank search becomes EanKeys.Empty.
            var searchTerm = string.IsNullOrWhiteSpace(rawSearchText) ? EanKeys.Empty : rawSearchText.Trim().ToUpperInvariant();

            // A price suffix on the search term sets the price type; otherwise the current dropdown value applies.
            if (PriceSuffix.Has(searchTerm) &&
                searchTerm != await PriceSuffix.SearchTermAsync(_productService, searchTerm))
            {
                // The suffix is acted on only when PriceSuffix reports one and the resolved term
                // differs. One trailing character is then removed and the matching price type is
                // chosen.
                if (searchTerm.EndsWith(EanKeys.SuffixSalePrice))
                {
                    priceType = ProductListPriceOptions.SalePrice;
                    searchTerm = searchTerm[..^1];
                }
                else if (searchTerm.EndsWith(EanKeys.SuffixCostPrice))
                {
                    priceType = ProductListPriceOptions.Suffix;
                    searchTerm = searchTerm[..^1];
                }
            }

            // Only resets take a new version; next-page loads reuse the current one. Example: a
            // page-2 load captures version 3, then the user types and the reset makes it 4, so the
            // page-2 response is discarded on arrival.
            var myVersion = reset ? ++_requestVersion : _requestVersion;

            var query = BuildQuery(searchTerm, page);
            var result = await _productService.QueryProductsAsync(query);
            var items = result.Items;
            var totalCount = result.TotalCount;

            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                // A stale response is dropped entirely, including its total count and price type.
                if (myVersion != _requestVersion)
                    return;

                _totalCount = totalCount;
                UpdateResultCountText();

                // The price type chosen from a suffix is applied only when there was search text.
                // An empty search keeps the dropdown value.
                if (!string.IsNullOrEmpty(rawSearchText))
                {
                    GlobalPriceType = priceType;
                }

                // A page-1 load that is not a reset also replaces the list rather than appending
                // to it.
                if (reset || _currentPage == 1)
                {
                    Products.Clear();
                }

                foreach (var item in items)
                {
                    // Each row reports its printing state back to IsPrinting and routes clicks to
                    // OnProductClickedAsync.
                    Products.Add(new ProductViewModel(item, _printingService, _dialogService, 
                        _settingsService, GlobalPriceType, _localizationService,
                        isPrinting => IsPrinting = isPrinting,
                        OnProductClickedAsync));
                }

                // Example: 50 rows loaded out of 60 matches leaves more pages. 60 out of 60 stops
                // further paging.
                _hasMorePages = Products.Count < totalCount;
            });
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to query products for label printing.");
        }
    }

    [RelayCommand]
    private async Task LoadNextPage()
    {
        // Paging is blocked while printing. Otherwise the page counter advances and the next page
        // is appended.
        if (IsPrinting || !_hasMorePages)
            return;

        _currentPage++;
        await LoadProductsAsync();
    }

    private async Task OnProductClickedAsync(ProductViewModel vm)
    {
        if (_variantService is null)
            return;

        try
        {
            var lines = await _variantService.GetLabelLinesAsync(vm.Product.Id);

            // No label lines means the product has no variants, so a warning toast is shown
            // instead of the dialog.
            if (lines.Count == 0)
            {
                _dialogService.ShowToast(Localize("CTX_PRINT_LABELS"), string.Format(Localize("IDS_PRODUCT_IS_SIMPLE"), vm.Product.Name), NotificationType.Warning);
                return;
            }

            // The printer flag is copied on each open so the dialog reflects the current setting.
            Variants.IsLabelPrinterConfigured = IsLabelPrinterConfigured;
            Variants.Open(vm.Product.Name, lines.Select(l => new VariantPrintRow(vm.Product, l)), GlobalPriceType);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to open variant printing for product {ProductId}.", vm.Product.Id);
            _dialogService.ShowToast(Localize("IDS_ERROR"), Localize("IDS_REQUEST_ERROR"), NotificationType.Error);
        }
    }

    [RelayCommand]
    private async Task PrintLastReceived()
    {
        if (_variantService is null)
            return;

        try
        {
            var lines = await _variantService.GetLastReceivedOrderLinesAsync();

            if (lines.Count == 0)
            {
                _dialogService.ShowToast(Localize("IDS_NO_RESULTS"), Localize("IDS_LAST_RECEIVED_PRINT_EMPTY"), NotificationType.Warning);
                return;
            }

            // Each distinct product is fetched once, one at a time. Lines whose product is not
            // found are left out of the dialog.
            var products = new Dictionary<int, Product>();
            foreach (var productId in lines.Select(l => l.ProductId).Distinct())
            {
                var product = await _productService.GetByIdAsync(productId);
                if (product is not null)
                {
                    products[productId] = product;
                }
            }

            Variants.IsLabelPrinterConfigured = IsLabelPrinterConfigured;
            Variants.Open(
                Localize("IDS_NO_RESULTS"),
                lines
                    .Where(l => products.ContainsKey(l.ProductId))
                    .Select(l => new VariantPrintRow(products[l.ProductId], l)),
                GlobalPriceType,
                forceQuantity: true,
                merge: true);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to open last received order printing.");
            _dialogService.ShowToast(Localize("IDS_ERROR"), Localize("IDS_REQUEST_ERROR"), NotificationType.Error);
        }
    }
}
