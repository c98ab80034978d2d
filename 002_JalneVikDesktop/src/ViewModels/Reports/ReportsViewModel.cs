/*
 * Runs the sales report for a date range. Invoices are read page by page into Sales, and each page
 * also refreshes the range's revenue and sale count and today's figures. Every page load first
 * checks the date range with the injected validator and stops with its first error message if the
 * range is invalid. ReloadAsync clears the paging state and then runs the load command again, so
 * filter changes take effect from page one. The constructor starts the first page at once with the
 * default range, which runs from the first day of the current month to today.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Validators;

namespace JalneVik.Desktop.ViewModels.Reports;

/// <summary>
/// Sales report: the invoices of a date range read a page at a time (ReportsView asks for the next
/// page near the bottom), with the range's revenue and count and today's figures.
/// </summary>
public partial class ReportsViewModel : ViewModelBase
{
    private const int PageSize = 50;
    private readonly IReportingService _reportingService;
    private readonly IValidator<DateRangeFilter> _dateRangeValidator;
    private int _page;
    /// <summary>
    /// Total number of matching invoices reported by the latest page; used by CanLoadNextPage.
    /// </summary>
    private int _totalCount;

    public ObservableCollection<SalesReportDto> Sales { get; } = new();

    /// <summary>The payment filters QuerySalesAsync knows.</summary>
    public string[] PaymentTypes { get; } = [SalesListValues.All, "cash", "credit"];

    [ObservableProperty]
    private DateTime? _startDate = new(DateTime.Today.Year, DateTime.Today.Month, 1);

    [ObservableProperty]
    private DateTime? _endDate = DateTime.Today;

    [ObservableProperty]
    private string? _searchText;

    [ObservableProperty]
    private string _selectedPaymentType = SalesListValues.All;

    [ObservableProperty]
    private bool _onlyDeleted;

    [ObservableProperty]
    private decimal _totalRevenue;

    [ObservableProperty]
    private int _salesCount;

    [ObservableProperty]
    private decimal _todayRevenue;

    [ObservableProperty]
    private int _todaySalesCount;

    [ObservableProperty]
    private string? _errorMessage;

    public ReportsViewModel(IReportingService reportingService, IValidator<DateRangeFilter> dateRangeValidator)
    {
        _reportingService = reportingService;
        _dateRangeValidator = dateRangeValidator;
        // Fire-and-forget start of the first page; its errors end up in ErrorMessage like any
        // other load.
        LoadNextPageCommand.Execute(null);
    }

    [RelayCommand]
    private async Task ReloadAsync()
    {
        _page = 0;
        _totalCount = 0;
        Sales.Clear();
        // Goes through the command, and _page being 0 lets CanLoadNextPage pass.
        await LoadNextPageCommand.ExecuteAsync(null);
    }

    /// <summary>
    /// Page one is always allowed; further pages only while fewer rows are held than the total.
    /// </summary>
    private bool CanLoadNextPage() => _page == 0 || Sales.Count < _totalCount;

    [RelayCommand(CanExecute = nameof(CanLoadNextPage))]
    private async Task LoadNextPageAsync()
    {
        ErrorMessage = null;
        var range = await _dateRangeValidator.ValidateAsync(new DateRangeFilter { StartDate = StartDate, EndDate = EndDate });
        if (!range.IsValid)
        {
            // Only the first validation error is shown, and nothing is queried or advanced.
            ErrorMessage = range.Errors[0].ErrorMessage;
            return;
        }
        try
        {
            var page = await _reportingService.QuerySalesAsync(new SalesListQuery
            {
                StartDate = StartDate ?? DateTime.Today,
                EndDate = EndDate ?? DateTime.Today,
                Search = SearchText,
                PaymentType = SelectedPaymentType,
                OnlyDeleted = OnlyDeleted,
                Page = _page + 1,
                PageSize = PageSize,
            });
            // Advanced only after a successful query, so after a failure the next attempt asks for
            // the same page again.
            _page++;
            _totalCount = page.TotalCount;
            // These summary figures are replaced by each page, so they show the values of the
            // latest response.
            TotalRevenue = page.TotalRevenue;
            SalesCount = page.SalesCount;
            TodayRevenue = page.TodayRevenue;
            TodaySalesCount = page.TodaySalesCount;
            foreach (var sale in page.Items) Sales.Add(sale);
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        // Runs after both success and failure, because _page and _totalCount are plain fields the
        // command cannot watch.
        LoadNextPageCommand.NotifyCanExecuteChanged();
    }
}
