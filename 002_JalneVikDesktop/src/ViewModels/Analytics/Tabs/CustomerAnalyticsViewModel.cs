/*
 * Turns one analytics data object into bindable chart series, axes, legend items and summary
 * numbers for the customer analytics tab. LoadData is the only entry point: it rebuilds the
 * top-customer rows and summary values, then either clears the charts or builds a classification
 * donut, a top-five spent-versus-profit column chart and a visit-frequency donut. Labels come from
 * the localization lookup in L and go through ArabicTextHelper before display. Each property is
 * replaced with a new collection or array rather than mutated, so the generated property-changed
 * notifications are what refresh the bound views.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using JalneVik.Application.DTOs;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Utilities;
using JalneVik.Desktop.ViewModels.Analytics.Models;
using AnalyticsAvalonia = Avalonia.Media;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

public partial class CustomerAnalyticsViewModel : ViewModelBase
{
    [ObservableProperty] private ObservableCollection<AnalyticsLegendItem> _classificationLegends = new();

    [ObservableProperty]
    private ObservableCollection<TopCustomerRow> _topCustomers = new();

    [ObservableProperty] private ObservableCollection<ISeries> _customerClassificationSeries = new();

    [ObservableProperty] private ObservableCollection<ISeries> _customerProfitRankingSeries = new();
    [ObservableProperty] private ObservableCollection<ISeries> _visitFrequencySeries = new();
    [ObservableProperty] private ObservableCollection<ISeries> _customerHistorySeries = new();

    [ObservableProperty] private Axis[] _xAxesProfitRanking = Array.Empty<Axis>();
    [ObservableProperty] private Axis[] _yAxesProfitRanking = Array.Empty<Axis>();
    [ObservableProperty] private Axis[] _xAxesHistory = Array.Empty<Axis>();
    [ObservableProperty] private Axis[] _yAxesHistory = Array.Empty<Axis>();

    [ObservableProperty] private TopCustomerRow? _selectedCustomer;
    [ObservableProperty] private string _selectedCustomerAvgSale = "0";
    [ObservableProperty] private string _selectedCustomerReturns = "0";
    [ObservableProperty] private string _selectedCustomerLastVisit = "0";

    [ObservableProperty] private string _loyaltyRetentionPct = "0";
    [ObservableProperty] private int _churnedCount;
    [ObservableProperty] private int _activeCount;
    [ObservableProperty] private bool _hasData;

    /// <summary>
    /// Resolves the localization service on every call. If the service provider, the service or its
    /// result is null, the key itself is returned, so labels never come out null.
    /// </summary>
    private string L(string k)
        => (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(k) ?? k;

    public void LoadData(AnalyticsDataDto? data)
    {
        // With no data or no top-customer list, nothing is touched and the tab keeps whatever the
        // previous load set.
        if (data == null || data.TopCustomers == null) return;
        
        Serilog.Log.Information("انتقال إلى تحليلات العملاء (صفحة فرعية).");

        // Each row copies the raw fields and replaces the classification with its localized label.
        TopCustomers = new ObservableCollection<TopCustomerRow>(
            data.TopCustomers.Select(d => new TopCustomerRow
            {
                Name = d.Name,
                Visits = d.Visits,
                TotalSpent = d.TotalSpent,
                LoyaltyPoints = d.LoyaltyPoints,
                Classification = LocalizeClassification(d.Classification)
            }));

        // The retention percentage is rounded to whole units and suffixed with a constant, so 72.6
        // becomes "73" followed by that suffix.
        LoyaltyRetentionPct = $"{data.LoyaltyRetentionPct:F0}{Constants.States.C}";
        ChurnedCount = data.ChurnedCustomerCount;
        // This count comes from the length of the top-customer list passed in.
        ActiveCount = data.TopCustomers.Count;
        
        // Data counts as present if either source has entries; with an empty customer list but
        // non-empty classification counts, the charts below are still built and the ranking chart
        // simply has no columns.
        HasData = data.TopCustomers.Any() || (data.CustomerClassificationCounts != null && data.CustomerClassificationCounts.Any());

        // 1. Classification Donut / Distribution
        if (!HasData)
        {
            // Only these three series and the ranking X axis are reset here; the legends, ranking
            // Y axis and summary values keep their earlier contents.
            CustomerClassificationSeries = new ObservableCollection<ISeries>();
            CustomerProfitRankingSeries = new ObservableCollection<ISeries>();
            VisitFrequencySeries = new ObservableCollection<ISeries>();
            XAxesProfitRanking = Array.Empty<Axis>();
            return;
        }

        // TryGetValue sets its out value to 0 when a key is missing, so absent categories show as
        // empty slices instead of failing.
        int loyal = 0, regular = 0, lost = 0;
        if (data.CustomerClassificationCounts != null)
        {
            data.CustomerClassificationCounts.TryGetValue(Constants.CustomerTypes.Loyal, out loyal);
            data.CustomerClassificationCounts.TryGetValue(Constants.CustomerTypes.Regular, out regular);
            data.CustomerClassificationCounts.TryGetValue(Constants.Operations.C, out lost);
        }

        ClassificationLegends = new ObservableCollection<AnalyticsLegendItem>
        {
            new() { Name = ArabicTextHelper.Fix(L(Constants.Operations.P)), Color = AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.SuccessColor) },
            new() { Name = ArabicTextHelper.Fix(L(Constants.CustomerTypes.Regular)), Color = AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.PrimaryColor) },
            new() { Name = ArabicTextHelper.Fix(L(Constants.Operations.Q)), Color = AnalyticsChartTheme.ToBrush(AnalyticsChartTheme.DangerColor) }
        };

        // Each donut slice is its own single-value PieSeries so it carries its own name, fill and
        // tooltip; an inner radius of 65 makes it a ring, and zero push-out keeps slices still on
        // hover.
        CustomerClassificationSeries = new ObservableCollection<ISeries>
        {
            new PieSeries<double>
            {
                Values = new[] { (double)loyal },
                Name = ArabicTextHelper.Fix(L(Constants.Operations.P)),
                ToolTipLabelFormatter = CustomerClassTooltip,
                InnerRadius = 65,
                HoverPushout = 0,
                Pushout = 0,
                Stroke = null, 
                Fill = AnalyticsChartTheme.SuccessFill
            },
            new PieSeries<double>
            {
                Values = new[] { (double)regular },
                Name = ArabicTextHelper.Fix(L(Constants.CustomerTypes.Regular)),
                ToolTipLabelFormatter = CustomerClassTooltip,
                InnerRadius = 65,
                HoverPushout = 0,
                Pushout = 0,
                Stroke = null, 
                Fill = AnalyticsChartTheme.PrimaryFill
            },
            new PieSeries<double>
            {
                Values = new[] { (double)lost },
                Name = ArabicTextHelper.Fix(L(Constants.Operations.Q)),
                ToolTipLabelFormatter = CustomerClassTooltip,
                InnerRadius = 65,
                HoverPushout = 0,
                Pushout = 0,
                Stroke = null, 
                Fill = AnalyticsChartTheme.DangerFill
            }
        };

        // 2. Top 5 Ranking (Dual Bar Chart)
        var labelsProfit = data.TopCustomers.Take(5).Select(d => ArabicTextHelper.Fix(d.Name)).ToArray();
        // The three Take(5) queries read the same list in the same order, so bar labels, spent
        // values and profit values line up index by index; with three customers each chart shows
        // three bar pairs.
        var spent = data.TopCustomers.Take(5).Select(d => (double)d.TotalSpent).ToList();
        var profit = data.TopCustomers.Take(5).Select(d => (double)d.TotalProfit).ToList();

        CustomerProfitRankingSeries = new ObservableCollection<ISeries>
        {
            new ColumnSeries<double>
            {
                // The two column series share the X axis labels, so each customer gets a spent bar
                // and a profit bar side by side.
                Values = spent,
                Name = ArabicTextHelper.Fix(L(Constants.AnalyticsUI.G)),
                YToolTipLabelFormatter = cp => cp.Coordinate.PrimaryValue.ToString("F0"),
                Fill = AnalyticsChartTheme.PrimaryFill,
                Rx = 8,
                Ry = 8
            },
            new ColumnSeries<double>
            {
                Values = profit,
                Name = ArabicTextHelper.Fix(L(Constants.AnalyticsUI.L)),
                YToolTipLabelFormatter = cp => cp.Coordinate.PrimaryValue.ToString("F0"),
                Fill = AnalyticsChartTheme.SuccessFill,
                Rx = 8,
                Ry = 8
            }
        };

        YAxesProfitRanking = new Axis[]
        {
            new Axis
            {
                // After FixAxisTitle, spaces in the axis title are replaced with a constant
                // string.
                Name = ArabicTextHelper.FixAxisTitle(L(Constants.AnalyticsUI.Y)).Replace(" ", Constants.Operations.S),
                NamePaint = AnalyticsChartTheme.AxisLabelsPaint,
                Labeler = v => v.ToString("F0"),
                LabelsPaint = AnalyticsChartTheme.AxisLabelsPaint,
                SeparatorsPaint = AnalyticsChartTheme.AxisSeparatorsPaint
            }
        };

        XAxesProfitRanking = new Axis[]
        {
            new Axis
            {
                Labels = labelsProfit,
                LabelsPaint = AnalyticsChartTheme.AxisLabelsPaint,
                SeparatorsPaint = AnalyticsChartTheme.AxisSeparatorsPaint
            }
        };

        // 3. Visit Frequency Donut
        int frequent = data.TopCustomers.Count(c => c.Visits >= 5);
        // Customers are split by visit count with no overlap: 5 or more is frequent, 2 to 4 is
        // regular, below 2 (including 0) is sporadic. For example, visits of 7, 3 and 1 give one
        // customer in each bucket.
        int regularVis = data.TopCustomers.Count(c => c.Visits >= 2 && c.Visits < 5);
        int sporadic = data.TopCustomers.Count(c => c.Visits < 2);

        VisitFrequencySeries = new ObservableCollection<ISeries>
        {
             new PieSeries<double>
            {
                // The three counts always add up to the number of top customers, so this ring
                // shows the spread of that list only.
                Values = new[] { (double)frequent },
                Name = ArabicTextHelper.Fix(L(Constants.AnalyticsUI.I)),
                ToolTipLabelFormatter = FreqTooltip,
                InnerRadius = 65, HoverPushout = 0, Pushout = 0, Stroke = null,
                Fill = AnalyticsChartTheme.SuccessFill
            },
             new PieSeries<double>
            {
                Values = new[] { (double)regularVis },
                Name = ArabicTextHelper.Fix(L(Constants.AnalyticsUI.J)),
                ToolTipLabelFormatter = FreqTooltip,
                InnerRadius = 65, HoverPushout = 0, Pushout = 0, Stroke = null,
                Fill = AnalyticsChartTheme.PrimaryFill
            },
             new PieSeries<double>
            {
                Values = new[] { (double)sporadic },
                Name = ArabicTextHelper.Fix(L(Constants.AnalyticsUI.K)),
                ToolTipLabelFormatter = FreqTooltip,
                InnerRadius = 65, HoverPushout = 0, Pushout = 0, Stroke = null,
                Fill = AnalyticsChartTheme.DangerFill
            }
        };

        Serilog.Log.Information("تم تحميل تحليلات العملاء بنجاح.");
    }

    /// <summary>
    /// The input is lowercased before matching, so "VIP" and "vip" give the same label. An
    /// unrecognised value such as "Bronze" is returned unchanged, and null falls back to a
    /// localized default.
    /// </summary>
    private string LocalizeClassification(string? classification)
    {
        var clean = classification?.ToLower();
        return clean switch
        {
            "loyal" => L(Constants.Operations.M),
            "vip" => L(Constants.Operations.O),
            "regular" => L(Constants.AnalyticsUI.H),
            "gold" => L(Constants.Operations.L),
            "silver" => L(Constants.Operations.N),
            "platinum" => L(Constants.AnalyticsUI.P),
            _ => classification ?? L(Constants.AnalyticsUI.M)
        };
    }

    /// <summary>
    /// Both tooltip formatters show the slice value rounded to a whole number followed by the same
    /// localized word, so the classification and frequency donuts read the same.
    /// </summary>
    private string CustomerClassTooltip(ChartPoint<double, DoughnutGeometry, LabelGeometry> cp) 
        => $"{cp.Coordinate.PrimaryValue.ToString("F0")} {ArabicTextHelper.Fix(L(Constants.Operations.H))}";
    private string FreqTooltip(ChartPoint<double, DoughnutGeometry, LabelGeometry> cp) 
        => $"{cp.Coordinate.PrimaryValue.ToString("F0")} {ArabicTextHelper.Fix(L(Constants.Operations.H))}";

    /// <summary>
    /// Each legend entry pairs a display name with an Avalonia brush; a new item without values has
    /// a constant name and a gray brush.
    /// </summary>
    public class AnalyticsLegendItem
    {
        public string Name { get; set; } = Constants.Operations.I;
        public AnalyticsAvalonia.IBrush Color { get; set; } = AnalyticsAvalonia.Brushes.Gray;
    }
}
