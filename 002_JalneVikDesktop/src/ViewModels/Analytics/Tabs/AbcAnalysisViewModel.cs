/*
 * Turns the ABC product list of an analytics data object into a bindable product table and a donut
 * chart with one slice per class. LoadData is the only entry point, and it replaces whole
 * collections rather than editing them, so bound views refresh through the generated property
 * change notifications.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Application.DTOs;
using JalneVik.Desktop.Utilities;
using JalneVik.Desktop.ViewModels.Analytics.Models;
using JalneVik.Desktop.Services;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

public partial class AbcAnalysisViewModel : ViewModelBase
{
    /// <summary>
    /// Looks up the localization service on every call; if the container or service is absent, the
    /// key itself is shown as the text.
    /// </summary>
    private string T(string key)
        => (JalneVik.Desktop.App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService)) as JalneVik.Desktop.Services.ILocalizationService)?.Get(key) ?? key;
    [ObservableProperty]
    private ObservableCollection<AbcProduct> _topProducts = new();

    [ObservableProperty]
    private ObservableCollection<ISeries> _abcDistributionSeries = new();

    [ObservableProperty]
    private bool _hasData;

    public void LoadData(AnalyticsDataDto data)
    {
        // A null data object or product list leaves the previous table, chart and HasData
        // unchanged.
        if (data?.AbcProducts == null) return;

        Serilog.Log.Information("AbcAnalysisViewModel/LoadingDataFromAnalyticsData");

        TopProducts = new ObservableCollection<AbcProduct>(data.AbcProducts.Select(p => new AbcProduct
        {
            Name = p.Name,
            Category = p.Category,
            ProfitContribution = (double)p.ProfitContribution,
            Class = p.Class
        }));

        HasData = data.AbcProducts.Any();

        // For an empty list the table was already replaced with an empty collection above, so only
        // the chart still needs clearing.
        if (!HasData)
        {
            AbcDistributionSeries = new ObservableCollection<ISeries>();
            return;
        }

        // Profit is summed per class, so products of class A with 10.004 and 5.0 give one slice of
        // 15.00; Math.Abs drops the sign of a net loss.
        var series = data.AbcProducts
            .GroupBy(p => p.Class)
            .Select(group => 
            {
                // Round to 2 decimal places to match UI display
                double value = Math.Round(group.Sum(p => (double)p.ProfitContribution), 2);

                // Any class key other than "A" or "B", null included, gets the danger fill.
                return new PieSeries<double>
                {
                    Values = new[] { Math.Abs(value) },
                    Name = ArabicTextHelper.Fix(string.Format(T("ui.Analytics/Class."), group.Key)),
                    ToolTipLabelFormatter = (chartPoint) => chartPoint.Coordinate.PrimaryValue.ToString("0.##"),
                    InnerRadius = 65,
                    HoverPushout = 0,
                    Pushout = 0,
                    Stroke = null,
                    Fill = group.Key == "A" ? AnalyticsChartTheme.SuccessFill : 
                           group.Key == "B" ? AnalyticsChartTheme.PrimaryFill : 
                           AnalyticsChartTheme.DangerFill
                };
            });

        AbcDistributionSeries = new ObservableCollection<ISeries>(series);

        Serilog.Log.Information("AbcAnalysisViewModel/AbcDistributionSeriesUpdatedSuccessfully");
    }
}
