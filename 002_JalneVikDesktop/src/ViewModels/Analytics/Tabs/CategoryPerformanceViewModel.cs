/*
 * Turns per-category sales figures from an analytics DTO into bindable rows, summary strings and a
 * donut chart. Each call to LoadData reassigns every collection and string, unless the DTO or its
 * category list is null, which leaves the previous state in place. Totals are formatted with the
 * localized currency symbol appended. The chart is limited to the theme palette size, and any
 * remaining categories are summed into one localized "Other" slice.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.SkiaSharpView;
using Serilog;
using JalneVik.Application.DTOs;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Utilities;
using JalneVik.Desktop.ViewModels.Analytics.Models;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

public partial class CategoryPerformanceViewModel : ViewModelBase
{
    [ObservableProperty] private ObservableCollection<CategorySalesRow> _categories = [];
    [ObservableProperty] private ObservableCollection<ISeries> _categoryShareSeries = [];

    [ObservableProperty] private bool _hasData;
    [ObservableProperty] private string _totalCategoriesDisplay = "0";
    [ObservableProperty] private string _bestCategoryName = "-";
    [ObservableProperty] private string _totalRevenueDisplay = "-";
    [ObservableProperty] private string _totalProfitDisplay = "-";

    /// <summary>
    /// Looks up the localization service on each call. If the container or service is missing, or
    /// Get returns null, the key itself is returned.
    /// </summary>
    private string L(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    public void LoadData(AnalyticsDataDto data)
    {
        if (data == null || data.CategoryPerformance == null) return;

        Log.Information("Engine Telemetry: Refreshing Category Performance Analytics...");

        string curr = L("Currency_Symbol");
        Categories = new ObservableCollection<CategorySalesRow>(data.CategoryPerformance.Select(c => new CategorySalesRow
        {
            Name = c.Name,
            TotalRevenue = c.TotalRevenue,
            TotalQuantity = c.TotalQuantity,
            TotalProfit = c.TotalProfit
        }));

        HasData = data.CategoryPerformance.Any();
        TotalCategoriesDisplay = data.CategoryPerformance.Count.ToString();
        // Uses the first entry as given, since no sorting happens here.
        BestCategoryName = data.CategoryPerformance.FirstOrDefault()?.Name ?? "-";
        TotalRevenueDisplay = data.CategoryPerformance.Sum(c => c.TotalRevenue).ToString("N2") + curr;
        TotalProfitDisplay = data.CategoryPerformance.Sum(c => c.TotalProfit).ToString("N2") + curr;

        if (!HasData)
        {
            CategoryShareSeries = new ObservableCollection<ISeries>();
            return;
        }

        // Cap the legend at the theme palette; fold any overflow into one "Other" slice
        int maxShare = AnalyticsChartTheme.CategoricalPalette.Length;
        // For example, with a palette of 8 and 10 categories, the top 7 are shown plus an "Other"
        // slice for categories 8–10, giving 8 slices. With exactly 8 categories, all 8 are shown
        // and there is no "Other".
        int shareCount = data.CategoryPerformance.Count > maxShare
            ? maxShare - 1
            : maxShare;
        var shareTop = data.CategoryPerformance.Take(shareCount).ToList();
        decimal shareRest = data.CategoryPerformance.Skip(shareCount).Sum(c => c.TotalRevenue);

        var shareSlices = shareTop.Select(c => (c.Name, c.TotalRevenue)).ToList();
        // "Other" is added only when the leftover revenue is positive, so the chart can show fewer
        // slices than the palette allows.
        if (shareRest > 0)
            shareSlices.Add((L("Common_Other"), shareRest));

        // Each slice is its own single-value pie series. The colour index follows slice order, so
        // "Other" takes the next palette colour after the top slices.
        CategoryShareSeries = new ObservableCollection<ISeries>(
            shareSlices.Select((s, idx) => new LiveChartsCore.SkiaSharpView.PieSeries<double>
            {
                Values = new[] { (double)s.TotalRevenue },
                Name = s.Name,
                ToolTipLabelFormatter = p => p.Coordinate.PrimaryValue.ToString("N2"),
                InnerRadius = 65, HoverPushout = 0, Pushout = 0, Stroke = null,
                Fill = AnalyticsChartTheme.CategoricalFill(idx)
            }));

        Log.Information("Engine Telemetry: Category Analytics data synchronized.");
    }
}
