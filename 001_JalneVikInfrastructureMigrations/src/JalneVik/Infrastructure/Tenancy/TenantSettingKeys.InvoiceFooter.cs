namespace JalneVik.Infrastructure.Tenancy;

/// <summary>Settings keys named by InvoiceFooter (the first commit does not hold them); each key is its own name.</summary>
public static partial class TenantSettingKeys
{
    public const string InvoiceFooterKey = "InvoiceFooterKey";
}
