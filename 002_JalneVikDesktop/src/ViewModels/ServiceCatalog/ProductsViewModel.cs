/*
 * Defines a product row with stock, bulk-order and limit fields plus a subcategory link, and the
 * Products catalog page. The page gives the shared managed-catalog base product rating and a
 * filter that also searches stock numbers, bulk volume and the linked subcategory's name.
 */
using JalneVik.Desktop.Infrastructure;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation;
using JalneVik.Desktop.Dialogs;
using JalneVik.Desktop.ViewModels.Catalog;
using JalneVik.Desktop.ViewModels.Validators;
using Application.Catalog.Categories;
using Application.Catalog.Products;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

public partial class ProductRowViewModel : CatalogRowViewModel
{
    [ObservableProperty] private string name = string.Empty;
    [ObservableProperty] private bool unlimited;
    [ObservableProperty] private bool countInDays;
    /// <summary>
    /// A null stock quantity is skipped by the filter below.
    /// </summary>
    [ObservableProperty] private decimal? stockQuantity;
    [ObservableProperty] private decimal bulkOrderMinimum;
    [ObservableProperty] private decimal bulkOrderVolume;
    [ObservableProperty] private decimal? dailyOrderLimit;
    [ObservableProperty] private int? eaCode;
    [ObservableProperty] private Guid? subCategoryId;

    /// <summary>
    /// Stock can be deducted only for products not marked Unlimited.
    /// </summary>
    public bool CanDeductStock => !Unlimited;

    /// <summary>
    /// Searches the subcategories of every looked-up category, treating a null list as empty, and
    /// returns null when there is no id, no lookups or no matching subcategory.
    /// </summary>
    public string? SubCategoryDisplay
    {
        get
        {
            if (SubCategoryId == null || Lookups == null) return null;
            var match = Lookups.Categories.SelectMany(c => c.SubCategories ?? []).FirstOrDefault(s => s.Id == SubCategoryId);
            return match?.Name;
        }
    }
}

public partial class ProductsViewModel : ManagedCatalogViewModel<ProductRowViewModel>
{
    public ProductsViewModel(
        CatalogSearchService search,
        CatalogResultViewService resultView,
        IErrorService errors)
        : base(
            search,
            resultView,
            errors,
            pageTitle: "Products",
            subtitle: "Manage product inventory, stock levels, and order limits.",
            basicRating: r => r is ProductRating and (ProductRating.ExactCode or ProductRating.StartsWithCode or ProductRating.Exact or ProductRating.StartsWith or ProductRating.Contains),
            rateFunc: (item, sort) => ProductRating.Rate(item, sort),
            matchesFilter: (item, key) => item.StockQuantity?.ToString().Contains(key, StringComparison.OrdinalIgnoreCase) == true
                || item.BulkOrderVolume.ToString().Contains(key, StringComparison.OrdinalIgnoreCase)
                || (item.SubCategoryId != null && item.Lookups?.Categories.SelectMany(c => c.SubCategories ?? []).Any(s => s.Id == item.SubCategoryId && s.Name?.Contains(key, StringComparison.OrdinalIgnoreCase) == true) == true))
    {
    }
}
