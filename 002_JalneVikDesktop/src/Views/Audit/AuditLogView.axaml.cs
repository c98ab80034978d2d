/*
 * Code-behind for the audit log screen: it forwards Loaded and Unloaded to its AuditLogViewModel
 * (the auto refresh runs while the screen is shown) and asks for the next page near the bottom.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.Audit;

namespace JalneVik.Desktop.Views.Audit;

public partial class AuditLogView : UserControl
{
    public AuditLogView()
    {
        InitializeComponent();
        Loaded += (_, _) => (DataContext as AuditLogViewModel)?.OnActivated();
        Unloaded += (_, _) => (DataContext as AuditLogViewModel)?.OnDeactivated();
    }

    private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer scroll && DataContext is AuditLogViewModel vm)
        {
            var distance = scroll.Extent.Height - scroll.Viewport.Height;
            if (distance > 0 && distance - scroll.Offset.Y < 40)
                vm.LoadNextPageCommand.Execute(null);
        }
    }
}
