using Avalonia.Controls;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Desktop.Views;

/// <summary>
/// The dashboard: its view model refreshes on a timer while the view is shown (OnActivated /
/// OnDeactivated), as the analytics screen does.
/// </summary>
public partial class DashboardView : UserControl
{
    public DashboardView()
    {
        InitializeComponent();
        Loaded += (_, _) => (DataContext as DashboardViewModel)?.OnActivated();
        Unloaded += (_, _) => (DataContext as DashboardViewModel)?.OnDeactivated();
    }
}
