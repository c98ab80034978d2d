using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Customers;

/// <summary>
/// The customer list: read a page at a time with a search, and the details of the chosen
/// customer (debt history, payments, manual debts) over the list.
/// </summary>
public partial class CustomersViewModel : ViewModelBase
{
    private const int PageSize = 30;
    private readonly ICustomerService _customerService;
    private readonly IDebtService _debtService;
    private readonly IInvoiceService _invoiceService;
    private readonly ICashDrawerService _cashDrawerService;
    private readonly IAuthService _authService;
    private readonly ILoyaltyService? _loyaltyService;
    private readonly IReportingService? _reportingService;
    private int _page;
    private int _totalCount;

    public ObservableCollection<Customer> Customers { get; } = new();

    [ObservableProperty]
    private string? _searchText;

    [ObservableProperty]
    private CustomerDetailsViewModel? _detailsViewModel;

    [ObservableProperty]
    private bool _isDetailsOpen;

    /// <summary>The quick-add form over the list, while it is open.</summary>
    [ObservableProperty]
    private CustomerQuickAddViewModel? _customerForm;

    public CustomersViewModel(ICustomerService customerService, IDebtService debtService, IInvoiceService invoiceService,
        ICashDrawerService cashDrawerService, IAuthService authService, ILoyaltyService? loyaltyService = null, IReportingService? reportingService = null)
    {
        _customerService = customerService;
        _debtService = debtService;
        _invoiceService = invoiceService;
        _cashDrawerService = cashDrawerService;
        _authService = authService;
        _loyaltyService = loyaltyService;
        _reportingService = reportingService;
    }

    public Task InitializeAsync() => ReloadAsync();

    partial void OnSearchTextChanged(string? value) => _ = ReloadAsync();

    [RelayCommand]
    private async Task ReloadAsync()
    {
        _page = 0;
        _totalCount = 0;
        Customers.Clear();
        await LoadNextPageAsync();
    }

    private bool CanLoadNextPage() => _page == 0 || Customers.Count < _totalCount;

    [RelayCommand(CanExecute = nameof(CanLoadNextPage))]
    private async Task LoadNextPageAsync()
    {
        var search = SearchText;
        var (items, total) = await _customerService.GetPagedCustomersAsync(search, null, null, null, _page + 1, PageSize);
        // A later keystroke's search fills the list; this one's answer came too late.
        if (search != SearchText) return;
        _page++;
        _totalCount = total;
        foreach (var c in items) Customers.Add(c);
        LoadNextPageCommand.NotifyCanExecuteChanged();
    }

    /// <summary>The user holds the key the host asks for the same write (RoutePermissions).</summary>
    private bool CanAdd() => _authService.HasPermission(_authService.CurrentUser, Core.Constants.PermissionKeys.CustomerAdd);

    /// <summary>Opens the quick-add form; a saved customer is shown in the list.</summary>
    [RelayCommand(CanExecute = nameof(CanAdd))]
    private void OpenQuickAdd()
    {
        var user = _authService.CurrentUser;
        // The error translation service is built on the dialog service, so it is asked for only
        // when a dialog service is there.
        var dialogs = App.Services?.GetService(typeof(IDialogService)) as IDialogService;
        CustomerForm = new CustomerQuickAddViewModel(_customerService, dialogs,
            dialogs is null ? null : App.Services?.GetService(typeof(IErrorTranslationService)) as IErrorTranslationService,
            SearchText, saved => { CustomerForm = null; _ = ReloadAsync(); }, () => CustomerForm = null)
        {
            ShowInitialDebt = user != null && _authService.HasPermission(user, Core.Constants.PermissionKeys.CustomerAddDebt)
        };
    }

    [RelayCommand]
    private async Task OpenDetailsAsync(Customer? customer)
    {
        if (customer == null) return;
        var userId = _authService.CurrentUser?.Id ?? 0;
        var session = await _cashDrawerService.GetCurrentSessionAsync(userId);
        DetailsViewModel = new CustomerDetailsViewModel(
            customer,
            () => { IsDetailsOpen = false; DetailsViewModel = null; return Task.CompletedTask; },
            _debtService,
            userId,
            Serilog.Log.Logger,
            _authService.CurrentUser?.IsAdmin == true,
            _invoiceService,
            async () =>
            {
                await ReloadAsync();
                // The card's expected profit follows the payments, debts and voids made on it.
                if (DetailsViewModel is { CanSeeProfit: true } details && _reportingService != null)
                    details.ExpectedProfit = await _reportingService.GetCustomerExpectedProfitAsync(details.Customer.Id);
            },
            _customerService,
            session?.Id);
        if (_loyaltyService != null)
        {
            var (current, required) = await _loyaltyService.GetLoyaltyStatusAsync(customer.Id);
            DetailsViewModel.LoyaltyStatus = $"{current} / {required}";
        }
        // The profit still owed on the customer's credit invoices, for those who may see profits.
        // A terminal's reporting client can't reach it (its route is a hidden string): the card opens without it.
        if (DetailsViewModel.CanSeeProfit && _reportingService != null)
            try { DetailsViewModel.ExpectedProfit = await _reportingService.GetCustomerExpectedProfitAsync(customer.Id); }
            catch (Exception ex) { Serilog.Log.Warning(ex, "Customer expected profit could not be read"); }
        await DetailsViewModel.LoadDebtHistoryAsync();
        IsDetailsOpen = true;
    }
}
