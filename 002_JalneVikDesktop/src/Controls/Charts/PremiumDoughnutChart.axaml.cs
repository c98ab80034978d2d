/*
 * Wraps a LiveCharts pie chart as a doughnut and builds its own legend list from the bound series.
 * Setting Series triggers OnPropertyChanged, which calls UpdateLegend. UpdateLegend clears the
 * shared collection and adds one name-and-colour entry per series, which the markup can bind
 * through LegendItems.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using LiveChartsCore;
using QPainting = LiveChartsCore.SkiaSharpView.Painting;

namespace JalneVik.Desktop.Controls.Charts
{
    public partial class PremiumDoughnutChart : UserControl
    {
        /// <summary>
        /// One collection for the control's lifetime; it is cleared and refilled, never replaced,
        /// so bindings keep seeing its change notifications.
        /// </summary>
        private ObservableCollection<ChartLegendItem> _legendItems = new();
        
        public static readonly StyledProperty<IEnumerable<ISeries>> SeriesProperty =
            AvaloniaProperty.Register<PremiumDoughnutChart, IEnumerable<ISeries>>(nameof(Series), System.Array.Empty<ISeries>());

        public static readonly StyledProperty<bool> ShowLegendProperty =
            AvaloniaProperty.Register<PremiumDoughnutChart, bool>(nameof(ShowLegend), true);

        public IEnumerable<ISeries> Series
        {
            get => GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        public bool ShowLegend
        {
            get => GetValue(ShowLegendProperty);
            set => SetValue(ShowLegendProperty, value);
        }

        public ObservableCollection<ChartLegendItem> LegendItems => _legendItems;

        public PremiumDoughnutChart()
        {
            InitializeComponent();
            
            // Turns the start angle back by a quarter turn, so the first slice begins at the top
            // instead of the right.
            PieChart.InitialRotation = -90;
            PieChart.AnimationsSpeed = System.TimeSpan.Zero;
            PieChart.LegendPosition = LiveChartsCore.Measure.LegendPosition.Hidden;
            PieChart.TooltipPosition = LiveChartsCore.Measure.TooltipPosition.Top;
            PieChart.TooltipTextPaint = Utilities.AnalyticsChartTheme.TooltipTextPaint;
            PieChart.LegendTextPaint = Utilities.AnalyticsChartTheme.LegendTextPaint;
            PieChart.TooltipTextSize = 13;
        }

        /// <summary>
        /// Fires only when the Series value itself is replaced; adding to or removing from the same
        /// collection does not rebuild the legend.
        /// </summary>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == SeriesProperty)
            {
                UpdateLegend();
            }
        }

        private void UpdateLegend()
        {
            // Clearing first drops the entries of the previous series; a null Series leaves the
            // legend empty.
            _legendItems.Clear();
            if (Series == null) return;

            foreach (var series in Series)
            {
                // Reads StrokeAndFill by name through reflection, so it works for any series type
                // that has that property. If the property is missing or holds something other than
                // a solid paint, the entry falls back to gray.
                var paint = series.GetType().GetProperty("StrokeAndFill")?.GetValue(series) as QPainting.SolidColorPaint;
                _legendItems.Add(new ChartLegendItem
                {
                    Name = series.Name ?? "",
                    Color = paint != null ? Utilities.AnalyticsChartTheme.ToBrush(paint.Color) : Avalonia.Media.Brushes.Gray
                });
            }
        }
    }

    public class ChartLegendItem
    {
        public string Name { get; set; } = "";
        public Avalonia.Media.IBrush Color { get; set; } = Avalonia.Media.Brushes.Gray;
    }
}
