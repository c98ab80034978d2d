/*
 * Code-behind for the audit log screen: it forwards Loaded and Unloaded to its AuditLogViewModel
 * (the auto refresh runs while the screen is shown); ActivityTimelineControl asks for the next page.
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
}
