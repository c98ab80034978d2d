/*
 * Declares discount kinds and cash drawer transaction kinds; the latter give every member an
 * explicit number, so values do not follow declaration order, e.g. Sale is 9.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace JalneVik.Core.Entities;

public enum DiscountType
{
    None,
    Percentage,
    FixedAmount
}

public enum CashDrawerTransactionType
{
    ManualIn = 0,
    Sale = 9,
    CustomerPayment = 10,
    SupplierPayment = 4,
    PurchaseOrderAction = 5,
    CloseSession = 6,
    ManualOut = 1,
    Expense = 2,
    Return = 3,
    VoidSale = 11,
    VoidSupplierPayment = 7,
    VoidCustomerPayment = 8
}
