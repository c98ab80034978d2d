/*
 * Keeps the figures on a sales dashboard up to date: it fetches today's statistics from the
 * reporting service, formats them into bindable text, product lists and a three-line hourly chart,
 * and reloads them. Reloads are triggered by the constructor, by activation, by a 15-second timer
 * that runs only between OnActivated and OnDeactivated, and by invoice, return and branding
 * messages. Every path ends in LoadDataAsync, which uses IsLoading and _pendingLoad so that only
 * one load runs at a time. A request that arrives during a load is replayed once after that load
 * finishes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Serilog;
using System.Threading.Tasks;
using Avalonia.Threading;

namespace JalneVik.Desktop.ViewModels;

public partial class DashboardViewModel : ViewModelBase
{
    private readonly IReportingService _reportingService;
    private readonly IViewNavigationService _navigationService;
    private readonly ILocalizationService _localizationService;
    private readonly IDialogService _dialogService;
    private readonly IErrorTranslationService _errorTranslationService;
    /// <summary>
    /// Created stopped. Only OnActivated starts it and OnDeactivated stops it, so background
    /// polling happens only while the view is active.
    /// </summary>
    private readonly DispatcherTimer _refreshTimer;

    /// <summary>
    /// The generated properties raise change notifications. The constructor writes these backing
    /// fields directly, so its initial values raise no notification.
    /// </summary>
    [ObservableProperty] private string _todayRevenue = string.Empty;
    [ObservableProperty] private string _todayProfit = string.Empty;
    [ObservableProperty] private string _todayInvoiceCount = string.Empty;
    [ObservableProperty] private string _salesGrowthText = string.Empty;
    [ObservableProperty] private bool _isSalesGrowthPositive;
    [ObservableProperty] private string _profitGrowthText = string.Empty;
    [ObservableProperty] private bool _isProfitGrowthPositive;
    [ObservableProperty] private ObservableCollection<ISeries> _hourlySalesSeries = new();
    [ObservableProperty] private Axis[] _xAxes = System.Array.Empty<Axis>();
    [ObservableProperty] private Axis[] _yAxes = System.Array.Empty<Axis>();
    [ObservableProperty] private int _lowStockCount;
    [ObservableProperty] private ObservableCollection<DashboardProductItemViewModel> _topProducts = new();
    [ObservableProperty] private ObservableCollection<DashboardProductItemViewModel> _lowStockProducts = new();
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _hasHourlyData;
    /// <summary>
    /// Optional gate checked before each load. When it returns false the request is dropped
    /// entirely, not queued.
    /// </summary>
    private readonly System.Func<bool>? _mayLoad;
    /// <summary>
    /// Set when a load is requested while another is running. It is a flag, not a counter, so any
    /// number of overlapping requests collapse into a single follow-up load.
    /// </summary>
    private bool _pendingLoad;

    /// <summary>
    /// Falls back to the key itself when the lookup yields null.
    /// </summary>
    private string L(string k) => _localizationService?.Get(k) ?? k;

    public DashboardViewModel(IReportingService reportingService, IViewNavigationService navigationService, ILocalizationService localizationService, IDialogService dialogService, IErrorTranslationService errorTranslationService, System.Func<bool>? mayLoad = null)
    {
        _mayLoad = mayLoad;
        _reportingService = reportingService;
        _navigationService = navigationService;
        _localizationService = localizationService;
        _dialogService = dialogService;
        _errorTranslationService = errorTranslationService;

        // Until the first load completes, revenue and profit show only the currency text, with
        // "SAR" used when the lookup returns null.
        var currencyText = _localizationService.Get("Currency") ?? "SAR";
        _todayRevenue = currencyText;
        _todayProfit = currencyText;

        _refreshTimer = new DispatcherTimer { Interval = System.TimeSpan.FromSeconds(15) };
        _refreshTimer.Tick += OnRefreshTimerTick;

        // Register message handlers
        WeakReferenceMessenger.Default.Register<InvoiceCompletedMessage>(this, OnInvoiceCompletedMessageReceived);
        WeakReferenceMessenger.Default.Register<ReturnCompletedMessage>(this, OnReturnCompletedMessageReceived);
        // A branding change also reloads, so the currency text and series names are re-read from
        // localization.
        WeakReferenceMessenger.Default.Register<BrandingUpdatedMessage>(this, (r, m) => 
        {
            _ = Dispatcher.UIThread.InvokeAsync(async () => await LoadDataAsync());
        });

        // Fire load immediately — no zero-data flash.
        _ = LoadDataAsync();
    }


    /// <summary>
    /// Triggers an immediate reload through the generated command and then starts polling. The
    /// constructor has already started one load, so activation can overlap it and queue a
    /// follow-up.
    /// </summary>
    public void OnActivated()
    {
        LoadDataCommand.Execute(null);
        _refreshTimer.Start();
    }

    public void OnDeactivated()
    {
        _refreshTimer.Stop();
    }

    [RelayCommand]
    private async Task LoadDataAsync()
    {
        // The gate is checked before the busy check, so a rejected request never sets
        // _pendingLoad.
        if (_mayLoad is not null && !_mayLoad())
            return;

        // A second caller does not start a parallel fetch. It records that a reload is wanted and
        // leaves the running load to replay it from the finally block.
        if (IsLoading)
        {
            _pendingLoad = true;
            Log.Information("[Dashboard] refresh_queued");
            return;
        }

        IsLoading = true;
        Log.Information("[Dashboard] load_start");
        try
        {
            // Any exception from here down goes to the catch, leaving every displayed value from
            // the previous successful load in place.
            var dto = await _reportingService.GetDashboardStatsAsync();

            Log.Information("[Dashboard] load_success revenue={Rev} profit={Profit} invoices={Inv}",
                dto.TodayRevenue, dto.TodayProfit, dto.TodayInvoiceCount);

            var localCurrency = _localizationService.Get("Currency") ?? "SAR";
            // F2 gives two decimals in the current culture. For example, a revenue of 1234.5 with
            // currency "SAR" displays as "1234.50 SAR".
            TodayRevenue = $"{dto.TodayRevenue:F2} {localCurrency}";
            TodayProfit = $"{dto.TodayProfit:F2} {localCurrency}";
            TodayInvoiceCount = dto.TodayInvoiceCount.ToString();
            LowStockCount = dto.LowStockCount;

            // Growth indicators
            SalesGrowthText = $"{System.Math.Abs(dto.ComparisonWithYesterday.SalesGrowthPct):N1}٪";
            // The text drops the sign and the bool carries it, so zero counts as positive. For
            // example, -12.34 shows "12.3٪" with IsSalesGrowthPositive false.
            IsSalesGrowthPositive = dto.ComparisonWithYesterday.SalesGrowthPct >= 0;

            ProfitGrowthText = $"{System.Math.Abs(dto.ComparisonWithYesterday.ProfitGrowthPct):N1}٪";
            IsProfitGrowthPositive = dto.ComparisonWithYesterday.ProfitGrowthPct >= 0;

            // Top products
            var maxSold = dto.TopSellingProducts.Any() ? dto.TopSellingProducts.Max(p => p.TotalSold) : 1m;
            // Guards the division below against an empty list or a non-positive maximum. For
            // example, sales of 40 and 10 give progress values of 100 and 25.
            if (maxSold <= 0) maxSold = 1m;
            var topProductsList = dto.TopSellingProducts.Select(p => new DashboardProductItemViewModel(p.Product, p.TotalSold) 
            { 
                SalesProgress = (double)(p.TotalSold / maxSold) * 100.0 
            }).ToList();
            // Low-stock entries have no sales figure, so 0 is passed.
            var lowStockProductsList = dto.LowStockProducts.Select(p => new DashboardProductItemViewModel(p, 0)).ToList();

            // Whole collections are replaced rather than mutated, so each list raises one property
            // change.
            TopProducts = new ObservableCollection<DashboardProductItemViewModel>(topProductsList);
            LowStockProducts = new ObservableCollection<DashboardProductItemViewModel>(lowStockProductsList);

            // Hourly sales (Produce independent Cash, Debt, and Returns series)
            SetupChartSeries(dto.TodayHourlySales);

            Log.Information("[Dashboard] load_ui_updated");
        }
        catch (System.Exception ex)
        {
            Log.Error(ex, "[Dashboard] load_failure");
            _dialogService.ShowToast(L("DashboardLoadFailed"), _errorTranslationService.GetFriendlyMessage(ex), NotificationType.Error);
        }
        finally
        {
            // Runs after both success and failure, so IsLoading never stays stuck. Post defers the
            // queued reload until this call has unwound, then sends it back through the command.
            IsLoading = false;
            if (_pendingLoad)
            {
                _pendingLoad = false;
                Dispatcher.UIThread.Post(RequestRefresh);
            }
        }
    }

    private void SetupChartSeries(List<PeakHourDto> hourlyData)
    {
        // The chart is hidden when there is no data or every hour is zero in all three measures.
        if (hourlyData == null || !hourlyData.Any() || hourlyData.All(h => h.CashSales == 0 && h.DebtSales == 0 && h.ReturnSales == 0))
        {
            HasHourlyData = false;
            HourlySalesSeries = new ObservableCollection<ISeries>();
            return;
        }

        HasHourlyData = true;
        // The visible X range covers at least hours 0–12 and extends to the current hour plus one,
        // capped at 23. For example, 9:00 gives 12, 15:00 gives 16, and 23:00 gives 24, capped to
        // 23.
        int maxHour = System.Math.Max(System.DateTime.Now.Hour + 1, 12);
        if (maxHour > 23) maxHour = 23;

        // All 24 hours get a point, and hours missing from the data become 0. When an hour appears
        // more than once, only its first entry is used.
        var labels = Enumerable.Range(0, 24).ToList();
        var hourlyMap = labels.Select(hour => new
        {
            Hour = hour,
            Cash = (double)(hourlyData.FirstOrDefault(h => h.Hour == hour)?.CashSales ?? 0m),
            Debt = (double)(hourlyData.FirstOrDefault(h => h.Hour == hour)?.DebtSales ?? 0m),
            Returns = (double)(hourlyData.FirstOrDefault(h => h.Hour == hour)?.ReturnSales ?? 0m)
        }).ToList();

        var cashValues = hourlyMap.Select(h => h.Cash).ToList();
        var debtValues = hourlyMap.Select(h => h.Debt).ToList();
        var returnValues = hourlyMap.Select(h => h.Returns).ToList();
        // Labels run "0:00" to "23:00", index-aligned with the value lists above.
        var axisLabels = hourlyMap.Select(h => $"{h.Hour}:00").ToArray();

        HourlySalesSeries = new ObservableCollection<ISeries>
        {
            new LineSeries<double>
            {
                // Series order is cash, debt, then returns. Names fall back to English when
                // localization returns null. GeometrySize 0 hides the point markers.
                Values = cashValues,
                Name = ArabicTextHelper.Fix(_localizationService.Get("CashSales") ?? "Cash Sales"),
                Stroke = AnalyticsChartTheme.SuccessStroke(3f),
                Fill = AnalyticsChartTheme.SuccessGradientArea,
                GeometrySize = 0,
                GeometryStroke = AnalyticsChartTheme.SuccessStroke(2f),
                GeometryFill = AnalyticsChartTheme.WhiteFill,
                LineSmoothness = 0.5
            },
            new LineSeries<double>
            {
                Values = debtValues,
                Name = ArabicTextHelper.Fix(_localizationService.Get("DebtSales") ?? "Credit Sales"),
                Stroke = AnalyticsChartTheme.PrimaryStroke(3f),
                Fill = AnalyticsChartTheme.PrimaryGradientArea,
                GeometrySize = 0,
                GeometryStroke = AnalyticsChartTheme.PrimaryStroke(2f),
                GeometryFill = AnalyticsChartTheme.WhiteFill,
                LineSmoothness = 0.5
            },
            new LineSeries<double>
            {
                Values = returnValues,
                Name = ArabicTextHelper.Fix(_localizationService.Get("Returns") ?? "Returns"),
                Stroke = AnalyticsChartTheme.DangerStroke(3f),
                Fill = AnalyticsChartTheme.DangerGradientArea,
                GeometrySize = 0,
                GeometryStroke = AnalyticsChartTheme.DangerStroke(2f),
                GeometryFill = AnalyticsChartTheme.WhiteFill,
                LineSmoothness = 0.5
            }
        };

        XAxes = new Axis[]
        {
            new Axis
            {
                // MaxLimit only crops the view. Values for all 24 hours remain in the series.
                Labels = axisLabels,
                LabelsPaint = AnalyticsChartTheme.AxisLabelsPaint,
                SeparatorsPaint = AnalyticsChartTheme.AxisSeparatorsPaint,
                ShowSeparatorLines = false,
                MinLimit = 0,
                MaxLimit = maxHour
            }
        };

        YAxes = new Axis[]
        {
            new Axis
            {
                // Y-axis values are shown with thousands separators and no decimals.
                Labeler = (v) => v.ToString("N0"),
                LabelsPaint = AnalyticsChartTheme.AxisLabelsPaint,
                SeparatorsPaint = AnalyticsChartTheme.AxisSeparatorsPaint,
                ShowSeparatorLines = true
            }
        };
    }

    private void OnRefreshTimerTick(object? sender, System.EventArgs e)
    {
        // Goes through the generated command, which ends up in the same guarded LoadDataAsync.
        LoadDataCommand.Execute(null);
    }

    private void OnInvoiceCompletedMessageReceived(object r, InvoiceCompletedMessage m)
    {
        Log.Information("[Dashboard] Refresh queued immediately by WeakReferenceMessenger InvoiceCompletedMessage.");
        // Runs the load on the UI-thread dispatcher, where the bound properties are set. The
        // returned task is discarded, so failures surface only through LoadDataAsync's own catch.
        _ = Dispatcher.UIThread.InvokeAsync(async () => await LoadDataAsync());
    }

    private void OnReturnCompletedMessageReceived(object r, ReturnCompletedMessage m)
    {
        Log.Information("[Dashboard] Refresh queued immediately by WeakReferenceMessenger ReturnCompletedMessage.");
        _ = Dispatcher.UIThread.InvokeAsync(async () => await LoadDataAsync());
    }

    /// <summary>
    /// Target of the deferred Post in LoadDataAsync's finally block.
    /// </summary>
    private void RequestRefresh() => LoadDataCommand.Execute(null);
}
