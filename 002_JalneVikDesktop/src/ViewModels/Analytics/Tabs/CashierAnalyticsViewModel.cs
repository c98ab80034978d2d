/*
 * Turns the per-cashier figures in an analytics result into a table and chart bindings for a
 * cashier tab. LoadData copies each cashier entry into a row and sets HasData. It then builds a
 * revenue versus return-amount column chart, a sales-count column chart, shared cashier labels for
 * the x-axis and a separate y-axis for each chart. Localized titles come through T, and display
 * text passes through a text-fixing helper. Each bound property gets a new instance rather than
 * being edited in place, so the view is notified once per property.
 */
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using JalneVik.Application.DTOs;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

public partial class CashierAnalyticsViewModel : ViewModelBase
{
    /// <summary>
    /// The toolkit generates a public notifying property from each field, such as CashierRows from
    /// _cashierRows, and the view binds to those properties.
    /// </summary>
    [ObservableProperty] private System.Collections.ObjectModel.ObservableCollection<CashierPerformanceRow> _cashierRows = new();
    [ObservableProperty] private System.Collections.ObjectModel.ObservableCollection<ISeries> _cashierRevenueBarSeries = new();
    [ObservableProperty] private System.Collections.ObjectModel.ObservableCollection<ISeries> _cashierCountBarSeries = new();
    [ObservableProperty] private Axis[] _xAxesCashier = System.Array.Empty<Axis>();
    [ObservableProperty] private Axis[] _yAxesRevenue = System.Array.Empty<Axis>();
    [ObservableProperty] private Axis[] _yAxesCount = System.Array.Empty<Axis>();
    [ObservableProperty] private bool _hasData;

    /// <summary>
    /// Resolves the localization service on every call. The key itself is returned when the service
    /// provider, the service or the lookup result is null.
    /// </summary>
    private string T(string key)
    {
        return (App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService)) as JalneVik.Desktop.Services.ILocalizationService)?.Get(key) ?? key;
    }

    public void LoadData(AnalyticsDataDto? data)
    {
        // Null data or a null cashier list returns before any property is set, so whatever was
        // loaded before stays on screen.
        if (data?.CashierPerformance == null) return;
        Serilog.Log.Information("AnalyticsVM: Loading Cashier Performance chart data…");

        var rows = data.CashierPerformance
            .Select(c => new CashierPerformanceRow
            {
                Name          = c.Name,
                TotalSales    = c.TotalSales,
                TotalRevenue  = c.TotalRevenue,
                TotalReturns  = c.TotalReturns,
                ReturnAmount  = c.ReturnAmount
            })
            .ToList();

        CashierRows = new System.Collections.ObjectModel.ObservableCollection<CashierPerformanceRow>(rows);
        HasData = rows.Any();

        // An empty list clears the series and x-axis labels, but the two y-axes keep their
        // previous values because they are only rebuilt below.
        if (!HasData)
        {
            CashierRevenueBarSeries = new();
            CashierCountBarSeries   = new();
            XAxesCashier = System.Array.Empty<Axis>();
            return;
        }

        // All four arrays come from the same rows list in the same order, so index i in each
        // refers to one cashier. With rows [A, B], label A sits under revenues[0], returns[0] and
        // counts[0].
        var labels   = rows.Select(c => Utilities.ArabicTextHelper.Fix(c.Name)).ToArray();
        var revenues = rows.Select(c => (double)c.TotalRevenue).ToList();
        var returns  = rows.Select(c => (double)c.ReturnAmount).ToList();
        var counts   = rows.Select(c => (double)c.TotalSales).ToList();

        // Both series share one x-axis, so each cashier gets a revenue column and a return-amount
        // column side by side. Tooltips use N2, which shows 1234.5 as "1,234.50" in an English
        // culture.
        CashierRevenueBarSeries = new System.Collections.ObjectModel.ObservableCollection<ISeries>
        {
            new ColumnSeries<double>
            {
                Values               = revenues,
                Name                 = Utilities.ArabicTextHelper.Fix(T("Analytics.cashier_revenue")),
                YToolTipLabelFormatter = c => c.Coordinate.PrimaryValue.ToString("N2"),
                Fill                 = Utilities.AnalyticsChartTheme.PrimaryFill,
                Rx = 8, Ry = 8
            },
            new ColumnSeries<double>
            {
                Values               = returns,
                Name                 = Utilities.ArabicTextHelper.Fix(T("Analytics.cashier_return_amount")),
                YToolTipLabelFormatter = c => c.Coordinate.PrimaryValue.ToString("N2"),
                Fill                 = Utilities.AnalyticsChartTheme.DangerFill,
                Rx = 8, Ry = 8
            }
        };

        CashierCountBarSeries = new System.Collections.ObjectModel.ObservableCollection<ISeries>
        {
            new ColumnSeries<double>
            {
                Values               = counts,
                Name                 = Utilities.ArabicTextHelper.Fix(T("Analytics.cashier_sales_count")),
                Fill                 = Utilities.AnalyticsChartTheme.SecondaryFill,
                Rx = 8, Ry = 8
            }
        };

        XAxesCashier = new[] { new Axis
        {
            Labels       = labels,
            LabelsPaint  = Utilities.AnalyticsChartTheme.AxisLabelsPaint,
            SeparatorsPaint = Utilities.AnalyticsChartTheme.AxisSeparatorsPaint
        }};

        YAxesRevenue = new[] { new Axis
        {
            Name        = Utilities.ArabicTextHelper.FixAxisTitle(T("Analytics.cashier_tab_title")),
            NamePaint   = Utilities.AnalyticsChartTheme.AxisLabelsPaint,
            Labeler     = v => v.ToString("N2"),
            LabelsPaint = Utilities.AnalyticsChartTheme.AxisLabelsPaint,
            SeparatorsPaint = Utilities.AnalyticsChartTheme.AxisSeparatorsPaint
        }};

        // The count axis also uses the N2 labeler, so a tick at 3 reads "3.00".
        YAxesCount = new[] { new Axis
        {
            Name        = Utilities.ArabicTextHelper.FixAxisTitle(T("Analytics.cashier_sales_count")),
            NamePaint   = Utilities.AnalyticsChartTheme.AxisLabelsPaint,
            Labeler     = v => v.ToString("N2"),
            LabelsPaint = Utilities.AnalyticsChartTheme.AxisLabelsPaint,
            SeparatorsPaint = Utilities.AnalyticsChartTheme.AxisSeparatorsPaint
        }};
        // The logged count is the number of rows, which is the number of columns in each series.
        Serilog.Log.Information("AnalyticsVM: Cashier Performance chart data loaded – {Count} cashiers.", rows.Count);
    }
}
