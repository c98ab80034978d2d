/*
 * Backs a customer card that shows the balance and debt history and lets a cashier record
 * payments, add or void manual debts, void payments and pay out a credit balance. Each changing
 * action calls the debt or customer service and puts any exception message in ErrorMessage. It
 * then rereads the balance with GetCurrentBalanceAsync and reloads history through
 * LoadDebtHistoryAsync, which also recomputes CanPayDebt, CanAddDebt and HasCredit. When the
 * service a command needs is null, the command returns without doing anything. Each dialog is an
 * Is...Open flag paired with a child view model or selected item, and closing clears both.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Desktop.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace JalneVik.Desktop.ViewModels.Customers;

public partial class CustomerDetailsViewModel(
    Customer customer,
    Func<Task> closeAction,
    IDebtService? paymentService = null,
    int cashierId = 0,
    Serilog.ILogger? logger = null,
    bool isCreditProcessor = false,
    IInvoiceService? invoiceService = null,
    Func<Task>? onRefreshCustomersList = null,
    ICustomerService? customerService = null,
    int? cashDrawerSessionId = null)
    : ViewModelBase
{
    private readonly Func<Task> _closeAction = closeAction;
    private readonly IDebtService? _paymentService = paymentService;
    private readonly ICustomerService? _customerService = customerService;
    private readonly IInvoiceService? _invoiceService = invoiceService;
    /// <summary>
    /// Defaults to 0 when not supplied and is passed as the acting cashier on payments, manual
    /// debts and voids.
    /// </summary>
    private readonly int _cashierId = cashierId;
    private readonly Serilog.ILogger? _logger = logger;
    private readonly Func<Task>? _onRefreshCustomersList = onRefreshCustomersList;

    #region Properties

    [ObservableProperty]
    private Customer _customer = customer;

    [ObservableProperty]
    private decimal _totalPurchases;

    [ObservableProperty]
    private decimal _expectedProfit;

    /// <summary>
    /// Starts from isCreditProcessor and is not changed anywhere else in this class.
    /// </summary>
    [ObservableProperty]
    private bool _canSeeProfit = isCreditProcessor;

    [ObservableProperty]
    private bool _isPaymentDialogOpen;

    [ObservableProperty]
    private RecordPaymentViewModel? _paymentViewModel;

    /// <summary>
    /// Set by LoadDebtHistoryAsync from the history rows, not from Customer.TotalDebt; the view
    /// allows Ctrl+P only when it is true.
    /// </summary>
    [ObservableProperty]
    private bool _canPayDebt;

    [ObservableProperty]
    private bool _isManualDebtDialogOpen;

    [ObservableProperty]
    private AddManualDebtViewModel? _manualDebtViewModel;

    [ObservableProperty]
    private bool _canAddDebt;

    [ObservableProperty]
    private bool _isNoteOpen;

    [ObservableProperty]
    private string? _selectedNote;

    [ObservableProperty]
    private bool _isInvoiceDetailsOpen;

    [ObservableProperty]
    private Invoice? _selectedInvoiceDetails;

    [ObservableProperty]
    private ObservableCollection<DebtHistoryItemDto> _debtHistory = [];

    [ObservableProperty]
    private int _debtHistoryCount;

    /// <summary>
    /// True when any history row has a negative amount; PayOutCreditAsync also requires TotalDebt
    /// below zero.
    /// </summary>
    [ObservableProperty]
    private bool _hasCredit;

    [ObservableProperty]
    private string? _dialogTitle;

    /// <summary>The service's message when a payment, debt or void is refused.</summary>
    [ObservableProperty]
    private string? _errorMessage;

    /// <summary>Loyalty progress shown on the card, e.g. "3 / 5".</summary>
    [ObservableProperty]
    private string? _loyaltyStatus;
    #endregion

    [RelayCommand]
    public void OpenNote(DebtHistoryItemDto item)
    {
        // Voided rows do not open their note.
        if (item is null || item.IsVoided)
            return;
        SelectedNote = item.Notes;
        IsNoteOpen = true;
    }

    [RelayCommand]
    public void CloseNote()
    {
        IsNoteOpen = false;
        SelectedNote = null;
    }

    [RelayCommand]
    private void CloseInvoiceDetails()
    {
        IsInvoiceDetailsOpen = false;
        SelectedInvoiceDetails = null;
    }

    [RelayCommand]
    private async Task OpenInvoiceDetailsAsync(DebtHistoryItemDto item)
    {
        // Rows without a positive invoice id have no invoice to show.
        if (item is null || item.InvoiceId is null || item.InvoiceId <= 0)
            return;
        if (_invoiceService is null)
            return;

        var invoice = await _invoiceService.GetByIdAsync(item.InvoiceId.Value);
        // When the invoice is not found, an open details panel is closed rather than left showing
        // the previous invoice.
        if (invoice is null)
        {
            IsInvoiceDetailsOpen = false;
            SelectedInvoiceDetails = null;
            return;
        }

        SelectedInvoiceDetails = invoice;
        IsInvoiceDetailsOpen = true;
    }

    [RelayCommand]
    private async Task OpenPaymentDialogAsync()
    {
        if (_paymentService is null)
            return;

        // Without an invoice service the dialog gets no invoices to allocate the payment against.
        var openInvoices = _invoiceService is null ? [] : await _invoiceService.GetUnpaidByCustomerIdAsync(Customer.Id);

        // The first callback runs on confirm: a refused payment shows the message and keeps the
        // dialog open; on success the balance is reread, totals reset, history reloaded, the
        // dialog closed and the list refreshed without awaiting.
        PaymentViewModel = new RecordPaymentViewModel(Customer.TotalDebt, async (amount, notes, method, affectsDrawer, invoiceIds) =>
        {
            ErrorMessage = null;
            try
            {
                await _paymentService.RecordPaymentAsync(Customer.Id, amount, notes ?? string.Empty, _cashierId, method, affectsDrawer, invoiceIds);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return;
            }

            Customer!.TotalDebt = await _paymentService.GetCurrentBalanceAsync(Customer.Id);

            TotalPurchases = 0;
            ExpectedProfit = 0;

            await LoadDebtHistoryAsync();

            IsPaymentDialogOpen = false;
            PaymentViewModel = null;

            _ = _onRefreshCustomersList?.Invoke();
        },
        () =>
        {
            IsPaymentDialogOpen = false;
            PaymentViewModel = null;
        },
        // Cash goes into the drawer only while a shift is open (as the suppliers' payment dialog).
        cashDrawerSessionId.HasValue);
        // Only unpaid invoices are offered, oldest first. Remaining is max(0, Total −
        // ReturnedAmount) − PaidAmount, so Total 500, returned 100 and paid 150 gives 250.
        PaymentViewModel.SetOpenInvoices(openInvoices.Where(i => !i.IsPaid).OrderBy(i => i.Date).Select(i => new OpenInvoiceChoice
        {
            InvoiceId = i.Id,
            InvoiceNumber = i.InvoiceNumber,
            Date = i.Date,
            Total = i.Total,
            Remaining = Math.Max(0, i.Total - i.ReturnedAmount) - i.PaidAmount
        }));

        IsPaymentDialogOpen = true;
    }

    [RelayCommand]
    private async Task PayOutCreditAsync()
    {
        if (_paymentService is null)
            return;
        // A negative TotalDebt is credit owed to the customer, so −40 pays out 40.
        if (!HasCredit || Customer!.TotalDebt >= 0)
            return;

        ErrorMessage = null;
        try
        {
            await _paymentService.PayOutCreditAsync(Customer.Id, Math.Abs(Customer.TotalDebt), cashDrawerSessionId);
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
            return;
        }

        // The balance is set to zero locally instead of being reread, then the card is re-bound
        // the same way LoadDebtHistoryAsync does it.
        Customer.TotalDebt = 0;
        var customer = Customer; Customer = null!; Customer = customer;
        _ = _onRefreshCustomersList?.Invoke();
    }

    [RelayCommand]
    private void OpenManualDebtDialog()
    {
        if (_paymentService is null)
            return;
        // The customer name fills the localized format; if no localization service or text is
        // found, the key itself is used as the format.
        DialogTitle = string.Format((App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get("Manual_Add_Debt_for") ?? "Manual_Add_Debt_for", Customer.Name);
        // Same confirm and cancel pattern as the payment dialog: a refused debt keeps the dialog
        // open with ErrorMessage set.
        ManualDebtViewModel = new AddManualDebtViewModel(async (amount, reason) =>
        {
            ErrorMessage = null;
            try
            {
                await _paymentService!.AddManualDebtAsync(Customer.Id, amount, reason, _cashierId);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return;
            }

            Customer.TotalDebt = await _paymentService.GetCurrentBalanceAsync(Customer.Id);
            TotalPurchases = 0;
            ExpectedProfit = 0;
            await LoadDebtHistoryAsync();

            IsManualDebtDialogOpen = false;
            ManualDebtViewModel = null;

            _ = _onRefreshCustomersList?.Invoke();
        },
        () =>
        {
            IsManualDebtDialogOpen = false;
            ManualDebtViewModel = null;
        });

        IsManualDebtDialogOpen = true;
    }

    [RelayCommand]
    private void Close()
    {
        try
        {
            // The close action's task is not awaited, so this catch only sees exceptions thrown
            // before its first await.
            _ = _closeAction();
        }
        catch (Exception ex)
        {
            _logger?.Error(ex, "CustomerDetailsViewModel: Close failed for CustomerId={CustomerId}", Customer!.Id);
        }
    }

    public async Task LoadDebtHistoryAsync()
    {
        if (_paymentService is null)
            return;

        var items = await _paymentService.GetDebtHistoryAsync(Customer!.Id);
        // The collection is cleared and refilled in place, so bindings to DebtHistory keep the
        // same instance.
        DebtHistory.Clear();
        foreach (var item in items)
            DebtHistory.Add(item);
        DebtHistoryCount = DebtHistory.Count;

        if (_customerService is not null)
            TotalPurchases = await _customerService.GetTotalPurchasesAsync(Customer.Id);

        // Use the summed amounts from history items instead of Customer.TotalDebt,
        // which may not reflect the actual balance (includes manual debits without payments).
        var totalDebtAmount = 0m;
        var totalCreditAmount = 0m;
        foreach (var item in DebtHistory)
        {
            // Rows of +100 and −30 give debt 100 and credit 30, so both CanPayDebt and HasCredit
            // become true; a zero amount counts toward neither.
            if (item.Amount > 0)
                totalDebtAmount += item.Amount;
            else
                totalCreditAmount += Math.Abs(item.Amount);
        }

        CanPayDebt = totalDebtAmount > 0;
        // Manual debt is allowed whenever history has loaded.
        CanAddDebt = true;
        HasCredit = totalCreditAmount > 0;
        // The entity does not notify and a binding skips the same instance, so the card takes it anew.
        var customer = Customer; Customer = null!; Customer = customer;
    }

    [RelayCommand]
    private async Task VoidPaymentAsync(DebtHistoryItemDto item)
    {
        // Rows with a default date are ignored.
        if (item is null || item.Date == default || _paymentService is null)
            return;

        // Payment voids go through the customer service, so it must be present as well.
        if (_customerService is null)
            return;
        ErrorMessage = null;
        try
        {
            await _customerService.VoidPaymentAsync(item.Id, _cashierId, item.Reference, cashDrawerSessionId);
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }

        // Runs whether or not the void succeeded; the history reload and the list refresh are not
        // awaited.
        Customer.TotalDebt = await _paymentService.GetCurrentBalanceAsync(Customer.Id);
        _ = LoadDebtHistoryAsync();
        _ = _onRefreshCustomersList?.Invoke();
    }

    [RelayCommand]
    private async Task VoidManualDebtAsync(DebtHistoryItemDto item)
    {
        if (item is null || item.Date == default || _paymentService is null)
            return;

        ErrorMessage = null;
        try
        {
            // Unlike payment voids, manual debt voids go through the debt service.
            await _paymentService.VoidManualDebtAsync(item.Id, item.Reference, _cashierId);
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }

        Customer.TotalDebt = await _paymentService.GetCurrentBalanceAsync(Customer.Id);
        _ = LoadDebtHistoryAsync();
        _ = _onRefreshCustomersList?.Invoke();
    }

}
