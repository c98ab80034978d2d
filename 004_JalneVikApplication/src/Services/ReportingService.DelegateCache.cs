/*
 * The other half of ReportingService.DelegateCache (.QuerySelectors): the one shared instance and the fields
 * where its methods keep the delegates they create on first use. Written from .QuerySelectors's uses.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// The one shared instance, which keeps no state of its own; every field below is static,
        /// so its methods read nothing from the instance.
        /// </summary>
        public static readonly DelegateCache Instance = new();

        /// <summary>
        /// Each field starts as null and holds a delegate only once one is assigned; being static,
        /// the stored delegate is shared by every caller for the life of the process.
        /// </summary>
        public static Func<CashDrawerTransaction, decimal>? CashDrawerAmountSelector;
        public static Func<HourAmount<int, decimal>, decimal>? AmountTotalSelector;
        public static Func<DailyHourSales<DateTime, int, decimal, decimal, decimal>, decimal>? DaySalesRevenueSelector;
        public static Func<DailyHourSales<DateTime, int, decimal, decimal, decimal>, decimal>? CashSalesSelector;
        public static Func<DailyHourSales<DateTime, int, decimal, decimal, decimal>, decimal>? DaySalesProfitSelector;
        /// <summary>
        /// The OrderLine fields all use one closed generic type, so these selectors and predicates
        /// can run over the same sequence of rows.
        /// </summary>
        public static Func<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>, decimal>? PurchaseOrderTotalSelector;
        public static Func<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>, decimal>? PurchaseOrderPaidSelector;
        public static Func<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>, bool>? PurchaseOrderOpenPredicate;
        public static Func<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>, bool>? PendingOrderFilter;
        public static Func<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>, bool>? AnyReceivedFilter;
        public static Func<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>, bool>? PurchaseOrderPendingPredicate;
        /// <summary>
        /// This is the one field that yields a double rather than a decimal or a bool.
        /// </summary>
        public static Func<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>, double>? LeadTimeSelector;
        public static Func<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>, bool>? OnTimeFilter;
        /// <summary>
        /// The two SoldUnitDto fields pair a filter with a quantity selector over the same rows.
        /// </summary>
        public static Func<SoldUnitDto, bool>? NonZeroUnitFilter;
        public static Func<SoldUnitDto, decimal>? SoldUnitQuantitySelector;

        // The hourly sales split (.QuerySelectors's CreatePeakHourDto): all sales, cash sales, sales on account.
        internal decimal InvoiceSales(Invoice invoice) => invoice.Total;
        /// <summary>
        /// Cash sales are picked out by comparing PaymentType with Cash, so any other payment type
        /// is left out.
        /// </summary>
        internal bool IsCashInvoice(Invoice invoice) => invoice.PaymentType == PaymentType.Cash;
        /// <summary>
        /// This returns Total unchanged, as InvoiceSales and InvoiceTotalValue also do, so all
        /// three give the same figure for an invoice.
        /// </summary>
        internal decimal InvoiceAmount(Invoice invoice) => invoice.Total;
        /// <summary>
        /// This matches invoices whose PaymentType is Debt, which makes up the on-account part of
        /// the split.
        /// </summary>
        internal bool IsCardInvoice(Invoice invoice) => invoice.PaymentType == PaymentType.Debt;
        internal decimal InvoiceTotalValue(Invoice invoice) => invoice.Total;
    }
}
