namespace JalneVik.Core.Resources;

/// <summary>
/// Text keys of the customer/supplier ledger lines (the program shows the key until translations ship).
/// </summary>
public static partial class ArabicText
{
    public const string Status_Unpaid = "Status_Unpaid";
    public const string Status_PartiallyPaid = "Status_PartiallyPaid";
    public const string Status_Paid = "Status_Paid";
    public const string AccountClosed = "AccountClosed";
    public const string AccountClosed_Title = "AccountClosed_Title";
    public const string SaleReturn = "SaleReturn";
    public const string Kind_SaleReturn = "Kind_SaleReturn";
    public const string PurchaseReturn = "PurchaseReturn";
    public const string Kind_PurchaseReturn = "Kind_PurchaseReturn";
    public const string CashDrawer = "CashDrawer";
}
