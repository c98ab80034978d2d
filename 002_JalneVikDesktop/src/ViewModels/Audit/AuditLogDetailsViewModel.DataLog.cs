using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Audit;

public partial class AuditLogDetailsViewModel
{
    /// <summary>
    /// A log of a user, product, customer or supplier record: the logs whose state the details
    /// show as a snapshot (the flags are set from the log's entity name before this is asked).
    /// </summary>
    private bool IsDataUpdateLog(AuditLog log) => IsUserEntity || IsProductEntity || IsCustomerSupplierEntity;
}
