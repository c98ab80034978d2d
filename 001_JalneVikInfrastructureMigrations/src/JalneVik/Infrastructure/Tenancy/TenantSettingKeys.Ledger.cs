using JalneVik.Infrastructure.Ledger;

namespace JalneVik.Infrastructure.Tenancy;

/// <summary>Keys of the settings kept in the shop's own database that the desktop reads.</summary>
public static partial class TenantSettingKeys
{
    /// <summary>The ledger bridge's stored report (written by <see cref="LedgerBridge"/>).</summary>
    public const string LedgerBridgeReportKey = LedgerBridge.ReportKey;
}
