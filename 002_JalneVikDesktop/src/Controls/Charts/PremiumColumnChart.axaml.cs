/*
 * Wraps a LiveCharts cartesian chart in a reusable control that fixes its look and exposes series
 * and both axis sets as bindable styled properties. The constructor loads the markup and then sets
 * the named CartesianChart element to draw without animation, with no legend, top tooltips and the
 * shared analytics theme paints.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using LiveChartsCore;
using LiveChartsCore.Kernel.Sketches;
using SkiaSharp;

namespace JalneVik.Desktop.Controls.Charts
{
    public partial class PremiumColumnChart : UserControl
    {
        /// <summary>
        /// Defaults to an empty array, so readers get an empty sequence rather than null until
        /// something else is assigned.
        /// </summary>
        public static readonly StyledProperty<IEnumerable<ISeries>> SeriesProperty =
            AvaloniaProperty.Register<PremiumColumnChart, IEnumerable<ISeries>>(nameof(Series), System.Array.Empty<ISeries>());

        public static readonly StyledProperty<IEnumerable<ICartesianAxis>> XAxesProperty =
            AvaloniaProperty.Register<PremiumColumnChart, IEnumerable<ICartesianAxis>>(nameof(XAxes), System.Array.Empty<ICartesianAxis>());

        public static readonly StyledProperty<IEnumerable<ICartesianAxis>> YAxesProperty =
            AvaloniaProperty.Register<PremiumColumnChart, IEnumerable<ICartesianAxis>>(nameof(YAxes), System.Array.Empty<ICartesianAxis>());

        public IEnumerable<ISeries> Series
        {
            get => GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        public IEnumerable<ICartesianAxis> XAxes
        {
            get => GetValue(XAxesProperty);
            set => SetValue(XAxesProperty, value);
        }

        public IEnumerable<ICartesianAxis> YAxes
        {
            get => GetValue(YAxesProperty);
            set => SetValue(YAxesProperty, value);
        }

        public PremiumColumnChart()
        {
            // Must run first, because the named CartesianChart element only exists once the markup
            // is loaded.
            InitializeComponent();
            
            // A zero duration turns animation off, so each data change is drawn at once.
            CartesianChart.AnimationsSpeed = System.TimeSpan.Zero;
            CartesianChart.LegendPosition = LiveChartsCore.Measure.LegendPosition.Hidden;
            CartesianChart.TooltipPosition = LiveChartsCore.Measure.TooltipPosition.Top;
            CartesianChart.TooltipTextPaint = Utilities.AnalyticsChartTheme.TooltipTextPaint;
            CartesianChart.LegendTextPaint = Utilities.AnalyticsChartTheme.LegendTextPaint;
        }
    }
}
