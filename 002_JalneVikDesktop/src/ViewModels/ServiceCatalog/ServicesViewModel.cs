/*
 * Defines a service row with duration, commission and a category link, and the Services catalog
 * page. The page gives the shared managed-catalog base service rating and a filter that also
 * searches duration text and the linked top-level category's name.
 */
using JalneVik.Desktop.Infrastructure;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation;
using JalneVik.Desktop.Dialogs;
using JalneVik.Desktop.ViewModels.Catalog;
using JalneVik.Desktop.ViewModels.Validators;
using Application.Catalog.Categories;
using Application.Catalog.Services;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

public partial class ServiceRowViewModel : CatalogRowViewModel
{
    [ObservableProperty] private string name = string.Empty;
    [ObservableProperty] private bool isActive = true;
    [ObservableProperty] private decimal duration;
    [ObservableProperty] private decimal commission;
    [ObservableProperty] private Guid? categoryId;

    /// <summary>
    /// The cast drops any fraction, so 45.9 shows as "45 min"; zero or negative values show a dash.
    /// </summary>
    public string DurationDisplay => Duration > 0 ? $"{(int)Duration} min" : "—";
    /// <summary>
    /// The decimal keeps its fraction, so 12.5 shows as "12.5%"; zero or negative values show a
    /// dash.
    /// </summary>
    public string CommissionDisplay => Commission > 0 ? $"{Commission}%" : "—";

    /// <summary>
    /// Only top-level categories are searched here, not subcategories; a missing id, missing
    /// lookups or an unknown id all give null.
    /// </summary>
    public string? CategoryDisplay
    {
        get
        {
            if (CategoryId == null || Lookups == null) return null;
            var match = Lookups.Categories.FirstOrDefault(c => c.Id == CategoryId);
            return match?.Name;
        }
    }

    /// <summary>
    /// False also when a CategoryId is set but no looked-up category has that id.
    /// </summary>
    public bool HasCategory => CategoryDisplay != null;
}

public partial class ServicesViewModel : ManagedCatalogViewModel<ServiceRowViewModel>
{
    public ServicesViewModel(
        CatalogSearchService search,
        CatalogResultViewService resultView,
        IErrorService errors)
        : base(
            search,
            resultView,
            errors,
            pageTitle: "Services",
            subtitle: "Manage service catalog: details, duration, commission, and category.",
            basicRating: r => r is ServiceRating and (ServiceRating.Exact or ServiceRating.StartsWith or ServiceRating.Contains),
            rateFunc: (item, sort) => ServiceRating.Rate(item, sort),
            matchesFilter: (item, key) => item.Duration.ToString().Contains(key, StringComparison.OrdinalIgnoreCase)
                || (item.CategoryId != null && item.Lookups?.Categories.Any(c => c.Id == item.CategoryId && c.Name?.Contains(key, StringComparison.OrdinalIgnoreCase) == true) == true))
    {
    }
}
