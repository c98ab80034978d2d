using Microsoft.Extensions.DependencyInjection;
using JalneVik.Desktop.ViewModels.Audit;

namespace JalneVik.Desktop.ViewModels;

public partial class MainWindowViewModel
{
    /// <summary>
    /// The audit log asks for "NavigationKeys.AuditDetail" with the entry's id: its details open in
    /// the modal and close it again.
    /// </summary>
    private void ShowAuditDetail(int auditLogId)
    {
        var details = ActivatorUtilities.CreateInstance<AuditLogDetailsViewModel>(_services, auditLogId);
        details.RequestClose += () => CurrentModal = null;
        CurrentModal = details;
    }
}
