/*
 * Holds the analytics screen's shared date range and fills every tab from it. The constructor
 * hands services to the four tabs that read data of their own. LoadAsync first validates the
 * range. It then passes one analytics result to six tabs and lets the other three tabs read their
 * own data for the same dates. The tabs are created once with the view model, so each load reuses
 * them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Validators;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Analytics.Tabs;

namespace JalneVik.Desktop.ViewModels.Analytics;

/// <summary>
/// The analytics screen: one date range for its tabs, loaded when the view is shown
/// (AnalyticsView calls OnActivated/OnDeactivated) and again on request. Its tabs: category
/// performance, customer accounts, variant sales, ABC products, cashiers, customers, suppliers,
/// price fluctuation and sold products.
/// </summary>
public partial class AnalyticsViewModel : ViewModelBase
{
    private readonly IReportingService _reportingService;
    private readonly IValidator<DateRangeFilter> _dateRangeValidator;

    public CategoryPerformanceViewModel CategoryPerformance { get; } = new();
    public CustomerAccountsViewModel CustomerAccounts { get; } = new();
    public VariantSalesViewModel VariantSales { get; } = new();
    public AbcAnalysisViewModel AbcAnalysis { get; } = new();
    public CashierAnalyticsViewModel CashierAnalytics { get; } = new();
    public CustomerAnalyticsViewModel CustomerAnalytics { get; } = new();
    public SupplierAnalyticsViewModel SupplierAnalytics { get; } = new();
    public PriceFluctuationViewModel PriceFluctuation { get; } = new();
    public SoldProductsViewModel SoldProducts { get; } = new();

    [ObservableProperty]
    private DateTime? _startDate = DateTime.Today.AddDays(-30);

    [ObservableProperty]
    private DateTime? _endDate = DateTime.Today;

    [ObservableProperty]
    private string? _errorMessage;

    public AnalyticsViewModel(IReportingService reportingService, IDialogService dialogService, IValidator<DateRangeFilter> dateRangeValidator,
        IProductService productService, IA4DocumentService a4DocumentService, ISettingsService settingsService, ILocalizationService localizationService)
    {
        _reportingService = reportingService;
        _dateRangeValidator = dateRangeValidator;
        // The error translator comes from the app's container rather than the constructor; if the
        // container is absent or lacks it, the tabs receive null.
        var errorTranslationService = (App.Services?.GetService(typeof(IErrorTranslationService)) as IErrorTranslationService)!;
        CustomerAccounts.Initialize(reportingService, dialogService, errorTranslationService);
        VariantSales.Initialize(reportingService, dialogService, errorTranslationService);
        PriceFluctuation.Initialize(productService, reportingService);
        SoldProducts.Initialize(reportingService, a4DocumentService, dialogService, settingsService, localizationService, errorTranslationService);
    }

    public void OnActivated() => LoadCommand.Execute(null);

    public void OnDeactivated()
    {
    }

    [RelayCommand]
    private async Task LoadAsync()
    {
        ErrorMessage = null;
        // The validator sees the nullable dates as entered. Only its first error is shown, and
        // nothing loads while the range is invalid.
        var range = await _dateRangeValidator.ValidateAsync(new DateRangeFilter { StartDate = StartDate, EndDate = EndDate });
        if (!range.IsValid)
        {
            ErrorMessage = range.Errors[0].ErrorMessage;
            return;
        }
        // If the validator lets an empty date through, today stands in for it. For example, an
        // empty start with an end of today loads just today.
        var start = StartDate ?? DateTime.Today;
        var end = EndDate ?? DateTime.Today;
        try
        {
            var data = await _reportingService.GetAnalyticsDataAsync(start, end);
            CategoryPerformance.LoadData(data);
            AbcAnalysis.LoadData(data);
            CashierAnalytics.LoadData(data);
            CustomerAnalytics.LoadData(data);
            SupplierAnalytics.LoadData(data);
            PriceFluctuation.LoadData(data, start, end);
        }
        catch (Exception ex)
        {
            // A failed shared query shows its message here but does not stop the three tabs below.
            ErrorMessage = ex.Message;
        }
        // These tabs load one after another, each reading its own data for the same dates, even
        // when the shared query above failed.
        await CustomerAccounts.LoadAsync(start, end);
        await VariantSales.LoadAsync(start, end);
        await SoldProducts.LoadAsync(start, end);
    }
}
