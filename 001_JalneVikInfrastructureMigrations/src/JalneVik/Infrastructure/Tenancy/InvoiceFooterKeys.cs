namespace JalneVik.Infrastructure.Tenancy;

/// <summary>The invoice footer choices InvoiceFooter compares and hands on as text keys; each key is its own name.</summary>
public static class InvoiceFooterKeys
{
    public const string None = "None";
    public const string Software = "Software";
}
