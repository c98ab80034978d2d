/*
 * Drives the service catalog screen on top of the shared managed-catalog base: it loads
 * categories, turns stored services into editable rows, checks an edited row and hands saves and
 * deletes to the catalog service. PrepareAsync fills both the category id-to-name map and the
 * picker options; CreateRow then uses that map, so a category name only shows on a row once
 * preparation has run. A live product search feeds a short list of stock-tracked products that can
 * be attached to the open form as resources.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.ViewModels.Catalog;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

public partial class ServicesViewModel : ManagedCatalogViewModel<ServiceRowViewModel>
{
    /// <summary>
    /// Resolved from the app container and may be null; PrepareAsync then works from an empty
    /// category list instead of failing.
    /// </summary>
    private readonly ICategoryService _categoryService = App.Services?.GetService(typeof(ICategoryService)) as ICategoryService;
    /// <summary>
    /// Replaced on every PrepareAsync call and read by CreateRow; a row whose category id is
    /// missing here gets an empty category name.
    /// </summary>
    private Dictionary<int, string> _categories = new();
    private readonly IReadOnlyList<string> _durationUnits =
    [
        Translate("ServicesViewModel.Text.000008"),
        Translate("ServicesViewModel.Text.000023"),
        Translate("ServicesViewModel.Text.000009"),
        Translate("ServicesViewModel.Text.000024"),
        Translate("ServicesViewModel.Text.000010")
    ];
    private readonly ObservableCollection<ServiceCategoryOption> _categoryOptions = [];

    [ObservableProperty] private string _resourceSearch = string.Empty;
    private readonly IProductService _productService = App.Services?.GetService(typeof(IProductService)) as IProductService;
    [ObservableProperty] private bool _hasResourceResults;
    private readonly ObservableCollection<ResourceProductOption> _resourceResults = [];

    protected override string TitleKey    => "Services";
    protected override string AddKey      => "NewService";
    protected override string EditKey     => "EditService";
    public IReadOnlyList<string> CommissionTypes => CommissionEditor.TypeOptions;

    public IReadOnlyList<string> DurationUnits => _durationUnits;
    public ObservableCollection<ServiceCategoryOption> CategoryOptions => _categoryOptions;
    public ObservableCollection<ResourceProductOption> ResourceResults => _resourceResults;

    protected override async Task PrepareAsync()
    {
        var categories = _categoryService is null ? new List<Category>() : await _categoryService.GetAllAsync();
        // ToDictionary throws on a repeated category Id, so preparation relies on ids being
        // unique.
        _categories = categories.ToDictionary(c => c.Id, c => c.Name);
        _categoryOptions.Clear();
        // A leading option with id 0 comes before the real categories, which follow sorted by
        // name.
        _categoryOptions.Add(new ServiceCategoryOption(0, Translate("CategoryCat.Text.000110")));
        foreach (var category in categories.OrderBy(c => c.Name))
            _categoryOptions.Add(new ServiceCategoryOption(category.Id, category.Name));
    }

    /// <summary>
    /// A null CategoryId and an id not found in the map both give an empty name rather than an
    /// error.
    /// </summary>
    private ServiceRowViewModel CreateRow(ServiceItem item)
        => new(item, item.CategoryId.HasValue && _categories.TryGetValue(item.CategoryId.Value, out var name) ? name : string.Empty);

    protected override async Task<IEnumerable<ServiceRowViewModel>> FetchAsync()
    {
        var rows = await Service.GetServicesAsync(true);
        return rows.Select(CreateRow).ToList();
    }

    protected override ServiceRowViewModel NewRow()
        => new(null, "ServicesViewModel.Text.000011");

    /// <summary>
    /// The copy is rebuilt from the entity that ToEntity produces, so it goes through the same
    /// category-name lookup as a freshly loaded row.
    /// </summary>
    protected override ServiceRowViewModel CopyOf(ServiceRowViewModel row)
        => CreateRow(row.ToEntity());

    protected override int IdOf(ServiceRowViewModel row)
        => row.Id;

    protected override Task SaveAsync(ServiceRowViewModel row)
        => Service.SaveServiceAsync(row.ToEntity());

    protected override Task<JalneVik.Application.Interfaces.CatalogDeleteResult> DeleteAsync(ServiceRowViewModel row)
        => Service.DeleteServiceAsync(row.Id);

    /// <summary>
    /// Returns the first problem found as a message, or whatever the commission check returns, so
    /// the order of the checks decides which message the user sees.
    /// </summary>
    protected override string? Validate(ServiceRowViewModel row)
    {
        var basic = base.Validate(row);
        if (basic != null) return basic;
        // A blank row price skips the range check here; the HasPrice check below rejects it only
        // when a price is required.
        if (!string.IsNullOrWhiteSpace(row.PriceText))
        {
            var price = row.PriceText.ParseDecimal();
            // The allowed range is 0 to 10,000,000 inclusive: "-5" and "10000001" both fail, "0"
            // passes.
            if (!price.HasValue || price.Value < 0 || price.Value > 10_000_000m)
                return Translate("Giá không hợp lệ", "Invalid price");
        }
        if (row.HasDuration && (row.DurationMinutes is null or <= 0))
            return Translate("Thời lượng phải lớn hơn 0", "Duration must be greater than zero");
        if (row.HasPrice && string.IsNullOrWhiteSpace(row.PriceText))
            return Translate("Giá không hợp lệ", "Invalid price");
        foreach (var option in row.Options)
        {
            if (string.IsNullOrWhiteSpace(option.Name))
                return Translate("Mỗi tùy chọn phải có tên", "Each option needs a name");
            // Unlike the row price, each option's price is parsed and range-checked even when its
            // text is blank.
            var optionPrice = option.PriceText.ParseDecimal();
            if (!optionPrice.HasValue || optionPrice.Value < 0 || optionPrice.Value > 10_000_000m)
                return Translate("Giá không hợp lệ", "Invalid price");
            foreach (var part in option.Parts)
                if (part.Quantity <= 0)
                    return string.Format(Translate("Số lượng phải lớn hơn 0: {0}", "Quantity must be greater than zero: {0}"), part.ProductName);
        }
        foreach (var item in row.Resources)
            if (item.Quantity <= 0)
                return string.Format(Translate("Số lượng phải lớn hơn 0: {0}", "Quantity must be greater than zero: {0}"), item.ProductName);
        return row.Commission.Problem();
    }

    /// <summary>
    /// Clears the results before anything else, so a keyword under two characters after trimming,
    /// or a missing product service, leaves an empty list.
    /// </summary>
    private async Task SearchResourcesAsync(string keyword)
    {
        _resourceResults.Clear(); HasResourceResults = false;
        if (_productService is null || keyword.Trim().Length < 2) return;
        try
        {
            var products = await _productService.SearchAsync(keyword.Trim(), false, false, false, 8);
            // The user may have kept typing during the await; if the search text has changed since
            // this call began, these results are dropped so that an older reply cannot replace a
            // newer one.
            if (!string.Equals(keyword, ResourceSearch, StringComparison.Ordinal)) return;
            // At most eight stock-tracked products are kept, and the quantity is shown with up to
            // three decimals, so 2.5 shows as "2.5" and 3 as "3".
            foreach (var product in products.Where(p => p.TrackStock && p.BaseUnitName != "ServicesViewModel.Text.000025" && p.Reference != "ServicesViewModel.Text.000026").Take(8))
                _resourceResults.Add(new ResourceProductOption(product.Id, product.Name, product.Quantity.ToString("0.###")));
            HasResourceResults = _resourceResults.Count > 0;
        }
        catch (Exception exception) { Log.Warning(exception, "Could not search service resources"); }
    }

    /// <summary>
    /// Every change to the search text starts a new search without waiting; the stale-keyword check
    /// inside the search keeps the list consistent.
    /// </summary>
    partial void OnResourceSearchChanged(string value) => _ = SearchResourcesAsync(value);
    [RelayCommand]
    private void AddResource(ResourceProductOption option)
    {
        Form?.AddResource(option.Id, option.Name);
        // Clearing the text also triggers a new search with an empty keyword, which empties the
        // result list.
        ResourceSearch = string.Empty;
    }
}
