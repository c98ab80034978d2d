/*
 * Drives a worker earnings screen: it lists each worker's commission and balance for a date range,
 * shows one worker's order lines and payouts, and records payouts. The services are resolved from
 * App.Services when the fields initialize, and any service that is not resolved stays null, which
 * makes the matching actions return without doing anything. Changing From or To reloads the list.
 * In the constructor, setting From does not load anything because To is still null; setting To
 * then starts the first load. A successful payout closes its dialog and reloads the list.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.ServiceOrders;

public partial class WorkerEarningsViewModel : ViewModelBase
{
    private readonly IWorkerEarningsService? _service =
        App.Services?.GetService(typeof(IWorkerEarningsService)) as IWorkerEarningsService;

    private readonly IAuthService? _auth =
        App.Services?.GetService(typeof(IAuthService)) as IAuthService;

    private readonly IDialogService? _dialogs =
        App.Services?.GetService(typeof(IDialogService)) as IDialogService;

    private readonly bool _canPay;

    public WorkerEarningsViewModel()
    {
        var u = _auth?.CurrentUser;
        // Paying needs a current user with the ServiceOrderManage permission. This is checked once
        // per instance, so a later login or permission change does not show up here.
        _canPay = u != null && _auth!.HasPermission(u, JalneVik.Core.Constants.PermissionKeys.ServiceOrderManage);

        var today = DateTime.Today;
        From = new DateTime(today.Year, today.Month, 1);
        To = today;
    }

    public bool CanPay => _canPay;

    public ObservableCollection<WorkerEarningRowViewModel> Items { get; } = [];

    public DateTimeOffset? FromDate
    {
        // Wraps From for a date picker. The setter keeps only the date part, and the
        // NotifyPropertyChangedFor attributes on the backing fields keep both properties in sync.
        get => From.HasValue ? new DateTimeOffset(From.Value) : null;
        set => From = value?.DateTime.Date;
    }

    public DateTimeOffset? ToDate
    {
        get => To.HasValue ? new DateTimeOffset(To.Value) : null;
        set => To = value?.DateTime.Date;
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FromDate))]
    private DateTime? _from;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ToDate))]
    private DateTime? _to;

    [ObservableProperty]
    private bool _isEmpty;

    [ObservableProperty]
    private string _totalsText = string.Empty;

    /// <summary>
    /// Starts the load and does not await it. LoadAsync catches its own exceptions.
    /// </summary>
    partial void OnFromChanged(DateTime? value) => _ = LoadAsync();

    partial void OnToChanged(DateTime? value) => _ = LoadAsync();

    [RelayCommand]
    private Task RefreshAsync() => LoadAsync();

    private int _loadVersion;

    public async Task LoadAsync()
    {
        if (_service == null || From == null || To == null) return;
        // Each call claims a new version number, and after the await only the newest call may
        // write. For example, if the user changes From and then To, calls 1 and 2 start; if call 1
        // returns last, 1 differs from 2 and its data is discarded.
        var version = ++_loadVersion;
        try
        {
            var data = await _service.GetEarningsAsync(From.Value, To.Value);
            if (version != _loadVersion) return;
            Items.Clear();
            foreach (var w in data)
                Items.Add(new WorkerEarningRowViewModel(w));
            IsEmpty = Items.Count == 0;
            // The totals are summed over all returned workers, formatted with N2 in the current
            // culture, and followed by the currency code.
            var cur = ColorFormatHelper.CurrencyCode();
            TotalsText = string.Format(
                Resources.Strings.W_Global_Totals,
                data.Sum(w => w.CommissionEarned).ToString("N2") + " " + cur,
                data.Sum(w => w.Balance).ToString("N2") + " " + cur);
        }
        catch (Exception ex)
        {
            // A failed load is only logged, so the list keeps showing its previous rows.
            Serilog.Log.Error(ex, "WorkerEarnings_Load");
        }
    }

    public ObservableCollection<WorkerLineRow> DetailLines { get; } = [];
    public ObservableCollection<WorkerPayoutRow> DetailPayouts { get; } = [];

    [ObservableProperty] private bool _isDetailsOpen;
    [ObservableProperty] private string _detailsTitle = string.Empty;

    [RelayCommand]
    private async Task ShowDetailsAsync(WorkerEarningRowViewModel row)
    {
        if (_service == null || From == null || To == null) return;
        try
        {
            // The two requests run one after the other. If either one throws, the detail
            // collections keep their old content, the panel stays closed, and a toast reports the
            // error.
            var lines = await _service.GetLinesAsync(row.WorkerId, From.Value, To.Value);
            var payouts = await _service.GetPayoutsAsync(row.WorkerId, From.Value, To.Value);

            var cur = ColorFormatHelper.CurrencyCode();
            DetailLines.Clear();
            foreach (var l in lines)
                DetailLines.Add(new WorkerLineRow(
                    l.OrderNumber.ToString(),
                    FormatDate(l.Date),
                    $"{l.Name} × {l.Quantity:0.##}",
                    l.LineTotal.ToString("N2"),
                    l.Commission.ToString("N2") + " " + cur));

            DetailPayouts.Clear();
            foreach (var p in payouts)
                DetailPayouts.Add(new WorkerPayoutRow(
                    FormatDate(p.Date),
                    p.Amount.ToString("N2") + " " + cur,
                    p.UserName ?? string.Empty,
                    p.Note));

            DetailsTitle = row.Name;
            IsDetailsOpen = true;
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(Resources.Strings.P_Merch_ErrTitle, ex.BilingualMessage(), NotificationType.Error);
        }
    }

    /// <summary>
    /// Stored dates are treated as UTC and shown as local calendar dates, so a late-evening UTC
    /// time can show as the next day in zones ahead of UTC.
    /// </summary>
    private static string FormatDate(DateTime d) =>
        DateTime.SpecifyKind(d, DateTimeKind.Utc).ToLocalTime()
            .ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    [ObservableProperty] private bool _isPayOpen;
    [ObservableProperty] private string _payTitle = string.Empty;
    [ObservableProperty] private string _payAmountText = string.Empty;
    [ObservableProperty] private string _payNote = string.Empty;

    private WorkerEarningRowViewModel? _payRow;

    [RelayCommand]
    private void OpenPay(WorkerEarningRowViewModel row)
    {
        if (!CanPay) return;
        _payRow = row;
        PayTitle = $"{row.Name} — {Resources.Strings.W_Global_Balance}: {row.BalanceDisplay}";
        // Prefills the full balance in invariant form, for example 1250.5 becomes "1250.5".
        PayAmountText = row.Balance.ToString("0.##", CultureInfo.InvariantCulture);
        PayNote = string.Empty;
        IsPayOpen = true;
    }

    [RelayCommand]
    private async Task ConfirmPayAsync()
    {
        if (_service == null || _payRow == null || !CanPay) return;
        // Unparsable, zero and negative amounts raise a warning and leave the pay dialog open for
        // correction.
        if (!TryParseDecimal(PayAmountText, out var amount) || amount <= 0m)
        {
            _dialogs?.ShowToast(
                Resources.Strings.P_Merch_ErrTitle,
                Resources.Strings.W_Earnings_Err_InvalidAmount,
                NotificationType.Warning);
            return;
        }

        try
        {
            var u = _auth;
            var cur = u?.CurrentUser;
            // With no current user, the payer id and name are passed as null.
            await _service.PayAsync(
                _payRow.WorkerId,
                amount,
                PayNote,
                cur?.Id,
                cur?.FullName);

            _dialogs?.ShowToast(
                Resources.Strings.P_Merch_ErrTitle,
                string.Format(Resources.Strings.W_Earnings_Toast_Done, amount.ToString("N2"), _payRow.Name),
                NotificationType.Success);
            IsPayOpen = false;
            // The list is reloaded so the paid worker's balance and the totals reflect the new
            // payout.
            await LoadAsync();
        }
        catch (Exception ex)
        {
            _dialogs?.ShowToast(Resources.Strings.P_Merch_ErrTitle, ex.BilingualMessage(), NotificationType.Error);
        }
    }

    [RelayCommand]
    private void CloseDialogs()
    {
        IsPayOpen = false;
        IsDetailsOpen = false;
    }
}
