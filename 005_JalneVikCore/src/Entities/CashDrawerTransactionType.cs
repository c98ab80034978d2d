/*
 * Kinds of cash drawer movement numbered 0 to 11. The members after CustomerPayment are aliases
 * that share an earlier member's number, so each one compares equal to its target.
 */
namespace JalneVik.Core.Entities;

public enum CashDrawerTransactionType
{
    ManualIn = 0,
    ManualOut = 1,
    Expense = 2,
    Return = 3,
    SupplierPayment = 4,
    PurchaseOrderAction = 5,
    CloseSession = 6,
    VoidSupplierPayment = 7,
    VoidCustomerPayment = 8,
    Sale = 9,
    CustomerPayment = 10, // إضافة جديدة (مدفوعات العملاء الآجلة)
    DebtPayment = CustomerPayment,
    CustomerReturn = Return,
    Purchase = PurchaseOrderAction,
    SessionClosed = CloseSession,
    /// <summary>
    /// InvoiceVoidAdjustment takes VoidSale's value, 11, even though VoidSale is declared after it.
    /// </summary>
    InvoiceVoidAdjustment = VoidSale,
    VoidSale = 11,
    PurchasePayment = SupplierPayment,


}
