/*
 * Defines a customer row with contact, company and address fields, and the Customers catalog page,
 * which hands the CustomerRating members to the shared managed-catalog base for rating,
 * basic-rating checks and filtering.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation;
using JalneVik.Desktop.Infrastructure;
using JalneVik.Desktop.Dialogs;
using JalneVik.Desktop.ViewModels.Catalog;
using JalneVik.Desktop.ViewModels.Validators;
using Application.Catalog.Customers;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

public partial class CustomerRowViewModel : CatalogRowViewModel
{
    [ObservableProperty] private string name = string.Empty;
    [ObservableProperty] private string lastName = string.Empty;
    [ObservableProperty] private string companyName = string.Empty;
    [ObservableProperty] private string companyPosition = string.Empty;
    [ObservableProperty] private string email = string.Empty;
    [ObservableProperty] private string mobileNumber = string.Empty;
    [ObservableProperty] private string workNumber = string.Empty;
    [ObservableProperty] private string city = string.Empty;
    [ObservableProperty] private string region = string.Empty;
    [ObservableProperty] private string address = string.Empty;
    [ObservableProperty] private string website = string.Empty;
    [ObservableProperty] private bool isIndividual;

    /// <summary>
    /// Joins first and last name, skipping a blank part: "Ana" with "Lee" gives "Ana Lee", and a
    /// blank Name with "Lee" gives "Lee".
    /// </summary>
    public string DisplayName => string.IsNullOrWhiteSpace(LastName)
        ? Name
        : string.IsNullOrWhiteSpace(Name) ? LastName : $"{Name} {LastName}";
    /// <summary>
    /// Joins city and region with a comma, skipping a blank part: "Split" with "Dalmatia" gives
    /// "Split, Dalmatia", and a blank Region gives just "Split".
    /// </summary>
    public string CityRegionDisplay => string.IsNullOrWhiteSpace(City)
        ? Region
        : string.IsNullOrWhiteSpace(Region) ? City : $"{City}, {Region}";
}

public partial class CustomersViewModel : ManagedCatalogViewModel<CustomerRowViewModel>
{
    /// <summary>
    /// Rating, basic-rating checks and filtering all come from CustomerRating, so search behaviour
    /// for this page is changed there.
    /// </summary>
    public CustomersViewModel(
        CatalogSearchService search,
        CatalogResultViewService resultView,
        IErrorService errors)
        : base(
            search,
            resultView,
            errors,
            pageTitle: "Customers",
            subtitle: "Manage customer records and customer types.",
            basicRating: CustomerRating.Basic,
            rateFunc: CustomerRating.Rate,
            matchesFilter: CustomerRating.MatchesFilter)
    {
    }
}
