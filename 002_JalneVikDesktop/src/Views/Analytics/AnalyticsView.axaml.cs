/*
 * Code-behind for the analytics screen: it forwards Avalonia's Loaded and Unloaded events to its
 * AnalyticsViewModel as activation and deactivation calls.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.Analytics;

namespace JalneVik.Desktop.Views.Analytics;
public partial class AnalyticsView : UserControl
{
    public AnalyticsView()
    {
        InitializeComponent();

        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    /// <summary>
    /// DataContext is read when the event fires, so a view model assigned after construction is
    /// still notified, and any other context type is skipped.
    /// </summary>
    private void OnLoaded(object? sender, RoutedEventArgs e)
    {
        (DataContext as AnalyticsViewModel)?.OnActivated();
    }

    private void OnUnloaded(object? sender, RoutedEventArgs e)
    {
        (DataContext as AnalyticsViewModel)?.OnDeactivated();
    }
}
