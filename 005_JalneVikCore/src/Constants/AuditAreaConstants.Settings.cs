namespace JalneVik.Core.Constants;

/// <summary>
/// Area names the services write into the audit log's entity column.
/// </summary>
public static partial class AuditAreaConstants
{
    public const string SYSTEM = "SYSTEM";
}
