/*
 * Turns one analytics data snapshot into the supplier tab's table, bar charts and doughnut charts
 * for LiveCharts. LoadData maps the supplier DTOs to rows and keeps the full list in _allRows for
 * the search box. It then builds each chart from its own top-N slice: top 5 by delivery rate, top
 * 6 by purchases, top 5 by debt, and top 5 by purchases for the contribution doughnut. Each
 * doughnut slice and its legend entry are created in the same pass, so they share a colour by
 * index. On null data or an exception, the table rows, delivery series and performance list are
 * replaced with empty collections.
 */
using System.Collections.ObjectModel;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using Serilog;
using JalneVik.Application.DTOs;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Utilities;
using JalneVik.Desktop.ViewModels.Analytics.Models;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

public partial class SupplierAnalyticsViewModel : ViewModelBase
{
    /// <summary>
    /// LoadData clears and refills the two legend collections in place rather than replacing them,
    /// so any binding keeps the same instance.
    /// </summary>
    [ObservableProperty] private ObservableCollection<AnalyticsLegendItem> _debtLegends = [];
    [ObservableProperty] private ObservableCollection<AnalyticsLegendItem> _contributionLegends = [];
    [ObservableProperty] private ObservableCollection<SupplierRow> _supplierRows = [];
    [ObservableProperty] private ObservableCollection<SupplierPerformanceModel> _supplierPerformance = [];
    [ObservableProperty] private ObservableCollection<ISeries> _supplierDeliverySeries = [];
    [ObservableProperty] private ObservableCollection<ISeries> _purchaseVolumeSeries = [];
    [ObservableProperty] private ObservableCollection<ISeries> _purchaseContributionSeries = [];
    [ObservableProperty] private ObservableCollection<ISeries> _debtDistributionSeries = [];
    [ObservableProperty] private Axis[] _xAxesPurchase = [];
    [ObservableProperty] private Axis[] _yAxesPurchase = [];
    [ObservableProperty] private Axis[] _xAxesDelivery = [];
    [ObservableProperty] private Axis[] _yAxesDelivery = [];
    [ObservableProperty] private bool _hasDeliveryData;
    [ObservableProperty] private bool _hasPurchaseData;
    [ObservableProperty] private bool _hasDebtData;
    [ObservableProperty] private bool _hasContributionData;
    [ObservableProperty] private bool _hasTableData;
    [ObservableProperty] private string _supplierSearchText = string.Empty;
    /// <summary>
    /// Holds the full, unfiltered row list from the last successful load. SupplierRows is always
    /// rebuilt from it, so a search typed before the first load shows no rows.
    /// </summary>
    private List<SupplierRow> _allRows = new();

    /// <summary>
    /// Looks up the localization service on every call. If the service provider, the service or the
    /// lookup result is null, the key itself is returned as the text.
    /// </summary>
    private static string L(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    public void LoadData(AnalyticsDataDto data)
    {
        Log.Information("SupplierAnalyticsViewModel.LoadData started");

        if (data == null)
        {
            Log.Warning("SupplierAnalyticsViewModel.LoadData skipped because data is null");
            ResetSupplierState();
            return;
        }

        try
        {
            // A null SupplierAnalytics list gives zero rows, so every Has flag ends up false and
            // the charts are built empty instead of throwing.
            var suppliers = (data.SupplierAnalytics ?? new List<SupplierAnalyticsDto>())
                .Select(g => new SupplierRow
                {
                    Name = g.Name,
                    TotalDebt = g.TotalDebt,
                    TotalPurchases = g.TotalPurchases,
                    PaidAmount = g.PaidAmount,
                    OrderCount = g.OrderCount,
                    ReceivedOrderCount = g.ReceivedOrderCount,
                    DeliveryRatePercent = g.DeliveryRatePercent,
                })
                .ToList();

            _allRows = suppliers; // keep full set for search filtering
            // This must run after _allRows is assigned; otherwise the table would be filtered from
            // the previous load's rows. HasTableData below reflects all loaded rows, not just the
            // filtered set.
            OnSupplierSearchTextChanged(SupplierSearchText); // the rows the search box still asks for
            HasTableData = suppliers.Any();
            Log.Information("SupplierAnalyticsViewModel supplier rows loaded: {Count}", suppliers.Count);

            // Only suppliers with a positive delivery rate get a bar. For example, rates 90, 0 and
            // 75 give bars 90 and 75, in that order.
            var topDelivery = suppliers
                .Where(g => g.DeliveryRatePercent > 0)
                .OrderByDescending(g => g.DeliveryRatePercent)
                .Take(5)
                .ToList();

            // Theme-aware fill colors for the doughnut slices
            var fillColors = new[]
            {
                AnalyticsChartTheme.PrimaryFill,
                AnalyticsChartTheme.SuccessFill,
                AnalyticsChartTheme.WarningFill,
                AnalyticsChartTheme.DangerFill,
                AnalyticsChartTheme.PurpleFill,
            };

            HasDeliveryData = topDelivery.Any();
            SupplierDeliverySeries = new ObservableCollection<ISeries>
            {
                new ColumnSeries<double>
                {
                    // The values here and the X-axis labels below come from the same topDelivery
                    // list in the same order, so bar i lines up with label i.
                    Values = topDelivery.Select(g => (double)g.DeliveryRatePercent).ToList(),
                    Name = ArabicTextHelper.Fix(L("Reports.SupplierDelivery")).Replace("?", ""),
                    Fill = AnalyticsChartTheme.SuccessFill,
                    Rx = 8,
                    Ry = 8,
                },
            };
            YAxesDelivery = new[]
            {
                new Axis
                {
                    // Any question marks in the axis title are stripped after the text helper
                    // runs, the same as for the series names.
                    Name = ArabicTextHelper.FixAxisTitle(L("Reports.Percentage")).Replace("?", ""),
                    NamePaint = AnalyticsChartTheme.AxisLabelsPaint,
                    Labeler = value => value.ToString("N0"),
                    LabelsPaint = AnalyticsChartTheme.AxisLabelsPaint,
                    SeparatorsPaint = AnalyticsChartTheme.AxisSeparatorsPaint,
                },
            };
            XAxesDelivery = new[]
            {
                new Axis
                {
                    Labels = topDelivery.Select(g => ArabicTextHelper.Fix(g.Name)).ToArray(),
                    LabelsPaint = AnalyticsChartTheme.AxisLabelsPaint,
                    SeparatorsPaint = AnalyticsChartTheme.AxisSeparatorsPaint,
                },
            };

            // Zero purchases are not filtered out here, so up to six suppliers get a bar even when
            // their totals are zero.
            var topPurchases = suppliers
                .OrderByDescending(g => g.TotalPurchases)
                .Take(6)
                .ToList();

            // The chart shows its data state only if at least one of the six has positive
            // purchases. When every total is zero, it counts as no data even though bars exist.
            HasPurchaseData = topPurchases.Any(g => g.TotalPurchases > 0);
            PurchaseVolumeSeries = new ObservableCollection<ISeries>
            {
                new ColumnSeries<double>
                {
                    Values = topPurchases.Select(g => (double)g.TotalPurchases).ToList(),
                    Name = ArabicTextHelper.Fix(L("Reports.SupplierPurchasesColumn")).Replace("?", ""),
                    Fill = AnalyticsChartTheme.PrimaryFill,
                    Rx = 8,
                    Ry = 8,
                },
            };
            YAxesPurchase = new[]
            {
                new Axis
                {
                    Name = ArabicTextHelper.FixAxisTitle(L("Reports.Value")).Replace("?", ""),
                    NamePaint = AnalyticsChartTheme.AxisLabelsPaint,
                    Labeler = value => value.ToString("N0"),
                    LabelsPaint = AnalyticsChartTheme.AxisLabelsPaint,
                    SeparatorsPaint = AnalyticsChartTheme.AxisSeparatorsPaint,
                },
            };
            XAxesPurchase = new[]
            {
                new Axis
                {
                    Labels = topPurchases.Select(g => ArabicTextHelper.Fix(g.Name)).ToArray(),
                    LabelsPaint = AnalyticsChartTheme.AxisLabelsPaint,
                    SeparatorsPaint = AnalyticsChartTheme.AxisSeparatorsPaint,
                },
            };

            // Only suppliers who owe something are charted, largest debt first, up to five.
            var topDebt = suppliers
                .Where(g => g.TotalDebt > 0)
                .OrderByDescending(g => g.TotalDebt)
                .Take(5)
                .ToList();
            HasDebtData = topDebt.Any();

            // Without this Clear, legend entries from earlier loads would pile up, because the
            // lambda below only ever adds.
            DebtLegends.Clear();
            DebtDistributionSeries = new ObservableCollection<ISeries>(
                topDebt.Select((g, i) =>
                {
                    // Five colours against at most five slices means indices 0 to 4 each get a
                    // distinct colour. A larger Take would make colours repeat from the start.
                    var fill = fillColors[i % fillColors.Length];
                    // The legend is filled as a side effect inside Select. This works because the
                    // ObservableCollection constructor enumerates the query exactly once, straight
                    // away. Enumerating the query again would add duplicate legend entries.
                    DebtLegends.Add(new AnalyticsLegendItem
                    {
                        Name = ArabicTextHelper.Fix(g.Name),
                        Color = AnalyticsChartTheme.ToBrush(fill.Color),
                    });
                    // Each supplier is a separate single-value PieSeries, so every slice carries
                    // its own name and fill. InnerRadius turns the pie into a doughnut, and the
                    // tooltip shows the raw value with thousands separators.
                    return new PieSeries<double>
                    {
                        Values = [(double)g.TotalDebt],
                        Name = ArabicTextHelper.Fix(g.Name),
                        ToolTipLabelFormatter = point => point.Coordinate.PrimaryValue.ToString("N0"),
                        InnerRadius = 60,
                        HoverPushout = 0,
                        Pushout = 0,
                        Stroke = null,
                        Fill = fill,
                    };
                }));

            // Purchase contribution doughnut (top 5 by total purchases)
            var topContribution = suppliers
                .Where(g => g.TotalPurchases > 0)
                .OrderByDescending(g => g.TotalPurchases)
                .Take(5)
                .ToList();
            // This chart applies the same positive filter that the volume chart lacks, so its data
            // flag and its slices always agree.
            HasContributionData = topContribution.Any();

            ContributionLegends.Clear();
            PurchaseContributionSeries = new ObservableCollection<ISeries>(
                topContribution.Select((g, i) =>
                {
                    var fill = fillColors[i % fillColors.Length];
                    ContributionLegends.Add(new AnalyticsLegendItem
                    {
                        Name = ArabicTextHelper.Fix(g.Name),
                        Color = AnalyticsChartTheme.ToBrush(fill.Color),
                    });
                    return new PieSeries<double>
                    {
                        Values = [(double)g.TotalPurchases],
                        Name = ArabicTextHelper.Fix(g.Name),
                        ToolTipLabelFormatter = point => point.Coordinate.PrimaryValue.ToString("N0"),
                        InnerRadius = 60,
                        HoverPushout = 0,
                        Pushout = 0,
                        Stroke = null,
                        Fill = fill,
                    };
                }));

            // Performance entries are copied as they arrive, with no filtering, sorting or top-N
            // limit.
            SupplierPerformance = new ObservableCollection<SupplierPerformanceModel>(
                (data.SupplierPerformance ?? new List<SupplierPerformanceDto>()).Select(g => new SupplierPerformanceModel
                {
                    Name = g.Name,
                    AvgLeadTimeDays = g.AvgLeadTimeDays,
                    DeliveryReliabilityPct = g.DeliveryReliabilityPct,
                }));
            Log.Information("SupplierAnalyticsViewModel supplier performance loaded: {Count}", SupplierPerformance.Count);
        }
        catch (Exception ex)
        {
            // Whatever was assigned before the exception, such as legends, other series, axes and
            // flags, stays as it was. Only the collections in ResetSupplierState are emptied.
            Log.Error(ex, "Supplier analytics load failed");
            ResetSupplierState();
        }
    }

    /// <summary>
    /// This empties only the table rows, the delivery series and the performance list. _allRows is
    /// not cleared, so a later change to the search text brings back the rows from the last
    /// successful load.
    /// </summary>
    private void ResetSupplierState()
    {
        SupplierRows = [];
        SupplierDeliverySeries = [];
        SupplierPerformance = [];
    }

    /// <summary>
    /// The generated property setter calls this on each change to the search text, and LoadData
    /// also calls it directly. Blank or whitespace text shows every row. Any other text keeps the
    /// rows whose Name contains it, ignoring case; for example, "al" matches "Alpha".
    /// </summary>
    partial void OnSupplierSearchTextChanged(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            SupplierRows = new ObservableCollection<SupplierRow>(_allRows);
        else
        {
            var filtered = _allRows.Where(r =>
                r.Name.Contains(value, StringComparison.OrdinalIgnoreCase)).ToList();
            SupplierRows = new ObservableCollection<SupplierRow>(filtered);
        }
    }

    /// <summary>
    /// One coloured legend entry for a doughnut slice. The colour stays gray until LoadData assigns
    /// the slice's brush.
    /// </summary>
    public class AnalyticsLegendItem
    {
        public string Name { get; set; } = string.Empty;
        public IBrush Color { get; set; } = Brushes.Gray;
    }
}
