using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Audit;

/// <summary>The details of one audit entry, shown in the shell's modal (AuditLogDetailsViewModel).</summary>
public partial class AuditLogDetailsView : UserControl
{
    public AuditLogDetailsView() => InitializeComponent();
}
