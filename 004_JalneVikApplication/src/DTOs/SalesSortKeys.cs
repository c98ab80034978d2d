namespace JalneVik.Application.DTOs;

/// <summary>
/// Sort keys of the sales list (ListSort.Key); any other key sorts by date.
/// </summary>
public static class SalesSortKeys
{
    public const string Date = "Date";
    public const string Total = "Total";
    public const string Customer = "Customer";
    public const string InvoiceNumber = "InvoiceNumber";
}
