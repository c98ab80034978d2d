/*
 * Loads a period summary of service sales and turns it into display-ready items: localized tiles
 * with counts and money, per-service and per-part rows, and open orders grouped by status. The
 * period starts at the first day of the current month and ends today. Changing either date starts
 * a new load, and a version counter discards results from any load overtaken by a later one. A
 * separate row type formats one worker's earnings figures with the localized currency.
 */
using System.Collections.ObjectModel;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;

namespace JalneVik.Desktop.ViewModels.ServiceOrders;

public sealed record ReportTile(string Label, string Value, bool Emphasis = false);

public sealed record ReportServiceRow(string Name, string Orders, string Quantity, string Revenue);

public sealed class ReportStatusRow
{
    public ReportStatusRow(string name, string color, int orders, string value)
    {
        Name = name;
        Orders = orders;
        Value = value;
        try
        {
            // If parsing the color string throws, the catch gives the row a gray brush instead of
            // failing the whole report.
            Brush = new SolidColorBrush(Color.Parse(color));
        }
        catch
        {
            Brush = Brushes.Gray;
        }
    }

    public string Name { get; }
    public int Orders { get; }
    public string Value { get; }
    public IBrush Brush { get; }
}

/// <summary>Service report screen — the period summary of service sales.</summary>
public partial class ServiceReportViewModel : ViewModelBase
{
    private static string T(string key) => L.Get(key);

    /// <summary>
    /// Resolved once per instance from the app's service provider; it stays null when there is no
    /// provider or no registration, and then LoadAsync returns without doing anything.
    /// </summary>
    private readonly IServiceReportService? _report =
        App.Services?.GetService(typeof(IServiceReportService)) as IServiceReportService;

    /// <summary>
    /// Raised by each load that gets past the guard; a load whose captured number no longer matches
    /// after the await has been superseded.
    /// </summary>
    private int _loadVersion;

    [ObservableProperty] private bool _hasParts;

    public ServiceReportViewModel()
    {
        var today = DateTime.Today;
        // These assign the backing fields directly, so OnFromChanged/OnToChanged do not run here;
        // the first load needs an explicit LoadAsync or Refresh call.
        _from = new DateTime(today.Year, today.Month, 1);
        _to = today;
    }

    public System.Collections.ObjectModel.ObservableCollection<ReportTile> Tiles { get; } = new();
    public System.Collections.ObjectModel.ObservableCollection<ReportServiceRow> Services { get; } = new();
    public System.Collections.ObjectModel.ObservableCollection<ReportServiceRow> Parts { get; } = new();
    public System.Collections.ObjectModel.ObservableCollection<ReportStatusRow> OpenByStatus { get; } = new();

    [ObservableProperty] private bool _hasServices;
    [ObservableProperty] private bool _hasOpen;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FromDate))]
    private DateTime? _from;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ToDate))]
    private DateTime? _to;

    /// <summary>
    /// Fire-and-forget: LoadAsync catches and logs its own exceptions, so the discarded task does
    /// not fault silently.
    /// </summary>
    partial void OnFromChanged(DateTime? value) => _ = LoadAsync();

    partial void OnToChanged(DateTime? value) => _ = LoadAsync();

    public DateTimeOffset? FromDate
    {
        get => From.HasValue ? new DateTimeOffset(From.Value) : null;
        // The setter keeps only the date part; setting null clears From, and the next load returns
        // early.
        set => From = value?.DateTime.Date;
    }
    public DateTimeOffset? ToDate
    {
        get => To.HasValue ? new DateTimeOffset(To.Value) : null;
        set => To = value?.DateTime.Date;
    }

    public async Task LoadAsync()
    {
        if (_report is null || From is null || To is null) return;
        var version = ++_loadVersion;
        try
        {
            var r = await _report.GetReportAsync(From.Value, To.Value);
            // Example: loads 1 and 2 overlap and load 1 finishes last; its version 1 no longer
            // equals 2, so it returns and load 2's results stay on screen.
            if (version != _loadVersion) return;

            string cur = T("common.currency");
            // Two decimals with the current culture's group separator, then the currency text; in
            // an en-US culture 1234.5 becomes "1,234.50" followed by the currency.
            string M(decimal amount) => $"{amount:N2} {cur}";

            Tiles.Clear();
            Tiles.Add(new ReportTile(T("service.report.created"), r.OrdersCreated.ToString()));
            Tiles.Add(new ReportTile(T("service.report.delivered"), r.OrdersDelivered.ToString()));
            Tiles.Add(new ReportTile(T("service.report.closedNoInvoice"), r.OrdersClosedWithoutInvoice.ToString()));
            Tiles.Add(new ReportTile(T("service.report.pending"), r.OrdersPending.ToString(), Emphasis: true));
            Tiles.Add(new ReportTile(T("service.report.revenue"), M(r.Revenue), Emphasis: true));
            Tiles.Add(new ReportTile(T("service.report.cost"), M(r.ResourceCost)));
            Tiles.Add(new ReportTile(T("service.report.commission"), M(r.Commission)));
            // The profit tile subtracts commission from Profit, e.g. Profit 1000 and Commission
            // 150 show 850.00.
            Tiles.Add(new ReportTile(T("service.report.profit"), M(r.Profit - r.Commission), Emphasis: true));
            Tiles.Add(new ReportTile(T("service.report.unpaid"), M(r.UnpaidOnAccount)));
            Tiles.Add(new ReportTile(T("service.report.deposits"), M(r.DepositsHeld)));

            Services.Clear();
            foreach (var s in r.ByService)
                Services.Add(new ReportServiceRow(s.Name, s.Orders.ToString(), s.Quantity.ToString("0.##"), M(s.Revenue)));
            HasServices = Services.Count > 0;

            Parts.Clear();
            foreach (var p in r.ByPart)
                Parts.Add(new ReportServiceRow(p.Name, p.Orders.ToString(), p.Quantity.ToString("0.##"), M(p.Revenue)));
            HasParts = Parts.Count > 0;

            OpenByStatus.Clear();
            foreach (var s in r.OpenByStatus)
                OpenByStatus.Add(new ReportStatusRow(s.StatusName, s.Color, s.Orders, M(s.Value)));
            HasOpen = OpenByStatus.Count > 0;
        }
        catch (Exception ex)
        {
            // The error is logged and not rethrown; collections already cleared or partly refilled
            // before the failure stay that way.
            Serilog.Log.Error(ex, "Loading the service report failed");
        }
    }

    [RelayCommand] private Task RefreshAsync() => LoadAsync();
}

/// <summary>One row of the worker earnings table.</summary>
public sealed class WorkerEarningRowViewModel
{
    /// <summary>
    /// All money strings are built once here from the current currency text; HasBalance is true
    /// only for a balance above zero.
    /// </summary>
    public WorkerEarningRowViewModel(WorkerEarningsDto dto)
    {
        WorkerId = dto.WorkerId;
        Name = dto.WorkerName;
        IsActive = dto.IsActive;
        Orders = dto.Orders;
        Balance = dto.Balance;
        string cur = L.Get("common.currency");
        SalesDisplay = $"{dto.Sales:N2} {cur}";
        EarnedDisplay = $"{dto.CommissionEarned:N2} {cur}";
        PaidDisplay = $"{dto.PaidInPeriod:N2} {cur}";
        BalanceDisplay = $"{dto.Balance:N2} {cur}";
    }

    public int WorkerId { get; }
    public string Name { get; }
    public bool IsActive { get; }
    public int Orders { get; }
    public decimal Balance { get; }

    public bool HasBalance => Balance > 0;
    public string SalesDisplay { get; }
    public string EarnedDisplay { get; }
    public string PaidDisplay { get; }
    public string BalanceDisplay { get; }
}
