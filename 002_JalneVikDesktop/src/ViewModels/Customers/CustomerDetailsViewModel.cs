using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces.Invoices;
using JalneVik.Application.Interfaces.Payments;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Desktop.ViewModels.Sales;
using JalneVik.Infrastructure.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace JalneVik.Desktop.ViewModels.Customers;

public partial class CustomerDetailsViewModel(
    Customer customer,
    Func<Task> closeAction,
    IPaymentService? paymentService = null,
    int cashierId = 0,
    ILoggingService? logger = null,
    Func<IRecordPaymentViewModel>? recordPaymentViewModelFactory = null,
    bool isCreditProcessor = false,
    IInvoiceService? invoiceService = null,
    Func<Task>? onRefreshCustomersList = null)
    : ViewModelBase
{
    /// <summary>
    /// Every service and callback except the close action is optional. Without the payment service,
    /// payment, payout, history and void actions do nothing.
    /// </summary>
    private readonly Func<Task> _closeAction = closeAction;
    private readonly IPaymentService? _paymentService = paymentService;
    private readonly IInvoiceService? _invoiceService = invoiceService;
    private readonly int _cashierId = cashierId;
    private readonly ILoggingService? _logger = logger;
    private readonly Func<IRecordPaymentViewModel>? _recordPaymentViewModelFactory = recordPaymentViewModelFactory;
    private readonly Func<Task>? _onRefreshCustomersList = onRefreshCustomersList;

    /// <summary>
    /// Static, so one debounce window is shared by every details window, not kept per customer.
    /// </summary>
    private static readonly ImportantLogDebounceService _logDebounce = new();

    #region Properties

    [ObservableProperty]
    private Customer _customer = customer;

    [ObservableProperty]
    private decimal _totalPurchases = customer.TotalPurchases;

    [ObservableProperty]
    private decimal _expectedProfit = customer.ExpectedProfit;

    /// <summary>
    /// Profit visibility is fixed at construction and never changes afterwards.
    /// </summary>
    [ObservableProperty]
    private bool _canSeeProfit = isCreditProcessor;

    [ObservableProperty]
    private bool _isPaymentDialogOpen;

    [ObservableProperty]
    private RecordPaymentViewModel? _paymentViewModel;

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

    [ObservableProperty]
    private bool _hasCredit;
    #endregion

    [RelayCommand]
    public void OpenNote(DebtHistoryItemDto item)
    {
        // Voided entries have no note to show.
        if (item is null || item.IsVoided)
            return;
        SelectedNote = item.Reference;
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
        // Entries without a positive invoice id have no invoice to open.
        if (item is null || item.InvoiceId is null || item.InvoiceId <= 0)
            return;
        if (_invoiceService is null)
            return;

        var invoice = await _invoiceService.GetInvoiceWithItemsAsync(item.InvoiceId.Value);
        // If the invoice is not found, any details panel already open is closed rather than left
        // showing a stale invoice.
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
    private Task OpenPaymentDialogAsync()
    {
        if (_paymentService is null || _recordPaymentViewModelFactory is null)
            return Task.CompletedTask;

        // The factory must return a RecordPaymentViewModel; any other implementation throws
        // InvalidCastException here.
        PaymentViewModel = (RecordPaymentViewModel)_recordPaymentViewModelFactory();
        PaymentViewModel.Initialize(Customer.Id, _cashierId);

        PaymentViewModel.PaymentRecorded += (_, _) =>
        {
            // The remaining debt is read through the property, so this must run before the
            // property is cleared below.
            Customer!.TotalDebt = PaymentViewModel.RemainingDebtAfterPayment;

            // The totals are zeroed until the reload below brings in fresh stats.
            TotalPurchases = 0;
            ExpectedProfit = 0;

            _ = LoadDebtHistoryAsync();

            IsPaymentDialogOpen = false;
            PaymentViewModel = null;

            _ = _onRefreshCustomersList?.Invoke();
        };

        PaymentViewModel.Closed += (_, _) =>
        {
            IsPaymentDialogOpen = false;
            PaymentViewModel = null;
        };

        IsPaymentDialogOpen = true;
        return Task.CompletedTask;
    }

    [RelayCommand]
    private async Task PayOutCreditAsync()
    {
        if (_paymentService is null || _recordPaymentViewModelFactory is null)
            return;
        // Credit exists only while TotalDebt is negative. For example, TotalDebt -25 pays out 25
        // in cash.
        if (!HasCredit || Customer!.TotalDebt >= 0)
            return;

        var dto = new RecordPaymentDto
        {
            CustomerId = Customer.Id,
            Amount = Math.Abs(Customer.TotalDebt),
            PaymentMethod = PaymentMethod.Cash,
            Notes = "Cash payout"
        };

        var createdBy = _cashierId > 0
            ? $"{TranslationService.Translate("Processed_By")}: {_cashierId}"
            : "System";

        var result = await _paymentService.RecordPaymentAsync(dto, createdBy);

        // On failure the balance is left as it was.
        if (!result.IsSuccess)
            return;

        // Only the local balance is reset here; the history is not reloaded.
        Customer.TotalDebt = 0;
    }

    [RelayCommand]
    private void OpenManualDebtDialog()
    {
        ManualDebtViewModel = new AddManualDebtViewModel();

        ManualDebtViewModel.SetContext(Customer.Id,
            customerName => DialogTitle = string.Format(
                TranslationService.Translate("Manual_Add_Debt_for"), customerName));

        ManualDebtViewModel.DebtAdded += (_, _) =>
        {
            // NewTotalDebt is read before ManualDebtViewModel is set to null below.
            Customer.TotalDebt = ManualDebtViewModel.NewTotalDebt;
            TotalPurchases = 0;
            ExpectedProfit = 0;
            _ = LoadDebtHistoryAsync();

            IsManualDebtDialogOpen = false;
            ManualDebtViewModel = null;

            _ = _onRefreshCustomersList?.Invoke();
        };

        ManualDebtViewModel.Closed += (_, _) =>
        {
            IsManualDebtDialogOpen = false;
            ManualDebtViewModel = null;
        };

        IsManualDebtDialogOpen = true;
    }

    [RelayCommand]
    private void Close()
    {
        try
        {
            // The returned task is not awaited, so only exceptions thrown synchronously by the
            // close action reach this catch.
            _ = _closeAction();
        }
        catch (Exception ex)
        {
            _ = LogImportantAsync(
                LogLevelEnum.Error,
                $"CustomerDetailsViewModel: Close failed for CustomerId={Customer!.Id}. Error: {ex.Message}",
                nameof(Close),
                key: $"close_details_{Customer.Id}");
        }
    }

    /// <summary>
    /// The history is replaced in full on each call. The flags stay false until the first load
    /// finishes.
    /// </summary>
    public async Task LoadDebtHistoryAsync()
    {
        if (_paymentService is null)
            return;

        var items = await _paymentService.GetDebtHistoryAsync(Customer!.Id);
        DebtHistory.Clear();
        foreach (var item in items)
            DebtHistory.Add(item);
        DebtHistoryCount = DebtHistory.Count;

        var stats = await _paymentService.GetCustomerHistoryStatsAsync(Customer.Id);
        TotalPurchases = stats.TotalPurchases;
        ExpectedProfit = stats.ExpectedProfit;

        // Use the summed amounts from history items instead of Customer.TotalDebt,
        // which may not reflect the actual balance (includes manual debits without payments).
        var totalDebtAmount = 0m;
        var totalCreditAmount = 0m;
        // Positive amounts count as debt and anything else as credit. For example, +50 and -20
        // give debt 50 and credit 20, so both paying and payout are enabled.
        foreach (var item in DebtHistory)
        {
            if (item.Amount > 0)
                totalDebtAmount += item.Amount;
            else
                totalCreditAmount += Math.Abs(item.Amount);
        }

        CanPayDebt = totalDebtAmount > 0;
        CanAddDebt = true;
        HasCredit = totalCreditAmount > 0;
    }

    [RelayCommand]
    private async Task VoidPaymentAsync(DebtHistoryItemDto item)
    {
        // Entries with a default date are skipped, because the date is passed to identify the
        // entry being cleared.
        if (item is null || item.Date == default || _paymentService is null)
            return;

        await _paymentService.ClearDebtHistoryItemAsync(
            Customer!.Id, item.Date, item.SettlementType, item.PaymentMethod);

        _ = LoadDebtHistoryAsync();
        _ = _onRefreshCustomersList?.Invoke();
    }

    [RelayCommand]
    private async Task VoidManualDebtAsync(DebtHistoryItemDto item)
    {
        if (item is null || item.Date == default || _paymentService is null)
            return;

        // Manual debts are cleared by the "manual_debit" type, with no payment method.
        await _paymentService.ClearDebtHistoryItemAsync(
            Customer!.Id, item.Date, "manual_debit");

        _ = LoadDebtHistoryAsync();
        _ = _onRefreshCustomersList?.Invoke();
    }

    /// <summary>
    /// Logs an important, reportable event via <see cref="ILoggingService"/> with full
    /// stack-trace reporting. Debounced so the same log event
    /// produces at most one report per 20-second window.
    /// </summary>
    private Task LogImportantAsync(
        LogLevelEnum level,
        string message,
        string callerContext,
        int? entityId = null,
        string? entityType = null,
        string? key = null)
    {
        return _logDebounce.LogImportantAsync(_logger, level, message, callerContext, entityId, entityType, key);
    }
}
