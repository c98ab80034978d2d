/*
 * Drives the cash drawer screen around the current user's open shift. LoadAsync is the single
 * refresh: it reads the open shift, its summary and transactions, prefills the balances and
 * rebuilds the history list. Each shift action goes through RunAsync, which clears the error, runs
 * the action and then reloads, so after a successful change the screen shows what was stored. The
 * transaction, invoice and settings panels are view models set on properties, each given a
 * callback that sets its property back to null. Shift details open and close through
 * IsSessionDetailsOpen instead.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.CashDrawer;

/// <summary>
/// The cash drawer screen: the current user's shift (open, manual entries, close) and the
/// history of shifts, whose details open from the list; a user with CashDrawer.ManageSettings opens
/// the drawer's settings here.
/// </summary>
public partial class CashDrawerViewModel : ViewModelBase
{
    private readonly ICashDrawerService _cashDrawerService;
    private readonly IAuthService _authService;
    private readonly IInvoiceService _invoiceService;
    private readonly IServiceProvider _services;

    [ObservableProperty]
    private CashDrawerSession? _currentSession;

    [ObservableProperty]
    private CashDrawerSessionSummaryDto? _currentSummary;

    [ObservableProperty]
    private decimal _openingBalance;

    [ObservableProperty]
    private decimal _actualBalance;

    [ObservableProperty]
    private decimal _transactionAmount;

    [ObservableProperty]
    private string _transactionReason = string.Empty;

    [ObservableProperty]
    private CashDrawerTransactionType _transactionType = CashDrawerTransactionType.ManualIn;

    [ObservableProperty]
    private string? _notes;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private CashDrawerSessionDetailsDto? _selectedSessionDetails;

    [ObservableProperty]
    private bool _isSessionDetailsOpen;

    [ObservableProperty]
    private CashDrawerSession? _selectedSession;

    [ObservableProperty]
    private TransactionDetailsViewModel? _currentTransactionDetails;

    [ObservableProperty]
    private InvoiceDetailsViewModel? _currentInvoiceDetails;

    /// <summary>The drawer's settings shown over the screen, or null.</summary>
    [ObservableProperty]
    private CashDrawerSettingsViewModel? _drawerSettings;

    public ObservableCollection<CashDrawerSession> Sessions { get; } = new();
    public ObservableCollection<CashDrawerTransaction> Transactions { get; } = new();
    public CashDrawerTransactionType[] ManualTransactionTypes { get; } =
        [CashDrawerTransactionType.ManualIn, CashDrawerTransactionType.ManualOut];

    public bool HasOpenSession => CurrentSession != null;

    /// <summary>
    /// Read afresh on each get, so it follows whoever is signed in; OpenSettings checks it again
    /// before building the settings.
    /// </summary>
    public bool CanManageSettings => _authService.HasPermission(_authService.CurrentUser, PermissionKeys.CashDrawerManageSettings);

    public CashDrawerViewModel(ICashDrawerService cashDrawerService, IAuthService authService, IInvoiceService invoiceService, IServiceProvider services)
    {
        _services = services;
        _invoiceService = invoiceService;
        _cashDrawerService = cashDrawerService;
        _authService = authService;
    }

    /// <summary>
    /// HasOpenSession is computed from CurrentSession, so this hook raises its change notification
    /// as well; without it, bindings on HasOpenSession would not update.
    /// </summary>
    partial void OnCurrentSessionChanged(CashDrawerSession? value) => OnPropertyChanged(nameof(HasOpenSession));

    /// <summary>
    /// With nobody signed in the id is 0, and that 0 is what the service calls below receive.
    /// </summary>
    private int UserId => _authService.CurrentUser?.Id ?? 0;

    /// <summary>
    /// Activation starts LoadAsync without awaiting it.
    /// </summary>
    public void OnActivated() => _ = LoadAsync();

    /// <summary>
    /// Leaving the screen hides the shift details; the loaded lists stay until the next activation
    /// reloads them.
    /// </summary>
    public void OnDeactivated() => IsSessionDetailsOpen = false;

    public async Task LoadAsync()
    {
        CurrentSession = await _cashDrawerService.GetCurrentSessionAsync(UserId);
        CurrentSummary = CurrentSession == null ? null : await _cashDrawerService.GetSessionSummaryAsync(CurrentSession.Id);
        // The closing count starts at the expected balance, so an expected 250.00 prefills 250.00;
        // with no open shift it starts at 0.
        ActualBalance = CurrentSummary?.ExpectedBalance ?? 0m;
        // A closed drawer offers the default opening balance its settings saved; a balance typed
        // in the box stays when the screen reads the shift again (as after saving the settings).
        if (CurrentSession == null && OpeningBalance == 0m && _services.GetService<ISettingsService>() is { } settings)
            OpeningBalance = await settings.GetSettingAsync<decimal?>(SettingsKeys.CashDrawerDefaultOpeningBalance, null) ?? 0m;

        // The lists are cleared and refilled rather than replaced, because these collection
        // properties are get-only and the view binds to these instances.
        Transactions.Clear();
        if (CurrentSession != null)
        {
            var details = await _cashDrawerService.GetSessionDetailsAsync(CurrentSession.Id);
            foreach (var t in details?.Transactions ?? []) Transactions.Add(t);
        }

        // As the host's history route: a holder of CashDrawer.ViewHistory (and the admin) reads every
        // user's closed shifts, anyone else their own.
        var historyOf = _authService.HasPermission(_authService.CurrentUser, PermissionKeys.CashDrawerViewHistory) ? (int?)null : UserId;
        Sessions.Clear();
        foreach (var s in await _cashDrawerService.GetSessionHistoryAsync(historyOf)) Sessions.Add(s);
    }

    /// <summary>
    /// Errors from either the action or the reload land in ErrorMessage, and the reload runs only
    /// when the action succeeded.
    /// </summary>
    private async Task RunAsync(Func<Task> action)
    {
        ErrorMessage = null;
        try
        {
            await action();
            await LoadAsync();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
    }

    // The notes box serves opening and closing alike: once a shift has taken its note, the box is emptied.
    [RelayCommand]
    private Task OpenShiftAsync() => RunAsync(async () =>
    {
        await _cashDrawerService.StartSessionAsync(OpeningBalance, UserId, Notes);
        Notes = null;
    });

    [RelayCommand]
    private Task AddTransactionAsync() => RunAsync(async () =>
    {
        // Without an open shift the action does nothing, though RunAsync still reloads afterwards.
        if (CurrentSession == null) return;
        await _cashDrawerService.RecordTransactionAsync(CurrentSession.Id, TransactionAmount, TransactionType, TransactionReason);
        // The entry boxes reset only after the service accepted the entry; if it throws, they keep
        // what was typed.
        TransactionAmount = 0;
        TransactionReason = string.Empty;
    });

    [RelayCommand]
    private Task CloseShiftAsync() => RunAsync(async () =>
    {
        if (CurrentSession == null) return;
        // The id is taken before closing so the closed shift can be found in the history
        // afterwards.
        var sessionId = CurrentSession.Id;
        await _cashDrawerService.EndSessionAsync(sessionId, ActualBalance, Notes);
        Notes = null;
        // The just-closed shift is looked up in the history, called here without a user argument,
        // so its details open at once. The reload that RunAsync runs next then clears
        // CurrentSession.
        SelectedSession = (await _cashDrawerService.GetSessionHistoryAsync()).FirstOrDefault(s => s.Id == sessionId);
        SelectedSessionDetails = await _cashDrawerService.GetSessionDetailsAsync(sessionId);
        // The details panel opens only when the service returned details for that shift.
        IsSessionDetailsOpen = SelectedSessionDetails != null;
    });

    [RelayCommand]
    private async Task ViewSessionDetailsAsync(CashDrawerSession? session)
    {
        if (session == null) return;
        SelectedSession = session;
        SelectedSessionDetails = await _cashDrawerService.GetSessionDetailsAsync(session.Id);
        // As after closing a shift, a lookup that returns nothing leaves the panel shut.
        IsSessionDetailsOpen = SelectedSessionDetails != null;
    }

    [RelayCommand]
    private void CloseSessionDetails() => IsSessionDetailsOpen = false;

    /// <summary>
    /// The drawer's settings (on/off, shared drawer, default opening balance); once saved the
    /// screen reads the shift again.
    /// </summary>
    [RelayCommand]
    private void OpenSettings()
    {
        // Returns quietly without the permission, even if the command is invoked directly.
        if (!CanManageSettings) return;
        try
        {
            // ActivatorUtilities takes the remaining constructor arguments from the container. Of
            // the two actions given, one clears DrawerSettings to close the panel and the other
            // starts a reload.
            DrawerSettings = ActivatorUtilities.CreateInstance<CashDrawerSettingsViewModel>(_services,
                (Action)(() => DrawerSettings = null), (Action)(() => _ = LoadAsync()));
        }
        catch (InvalidOperationException ex)
        {
            // Its dialog service is not in the container yet.
            ErrorMessage = ex.Message;
        }
    }

    [RelayCommand]
    private async Task ViewTransactionDetailsAsync(CashDrawerTransaction? transaction)
    {
        if (transaction == null) return;
        // The details lookup is keyed by the transaction id together with the source name
        // "CashDrawerTransaction".
        var details = await _cashDrawerService.GetTransactionDetailsAsync(transaction.Id, "CashDrawerTransaction");
        // A lookup that finds nothing clears the panel instead of showing an empty one.
        CurrentTransactionDetails = details == null ? null
            : new TransactionDetailsViewModel(details, () => CurrentTransactionDetails = null,
                App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService);
    }

    [RelayCommand]
    private async Task ViewInvoiceDetailsAsync(SalesReportDto? row)
    {
        if (row == null) return;
        var invoice = await _invoiceService.GetByIdAsync(row.InvoiceId);
        // An invoice id that finds nothing likewise sets the panel to null.
        CurrentInvoiceDetails = invoice == null ? null : new InvoiceDetailsViewModel(invoice, () => CurrentInvoiceDetails = null);
    }
}
