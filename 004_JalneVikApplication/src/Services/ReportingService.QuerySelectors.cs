/*
 * Supplies the per-element selectors, predicates and per-call state holders that ReportingService
 * hands to LINQ when it builds hourly, daily, supplier, product and ABC reports. DelegateCache
 * holds stateless projections such as hour keys, summed amounts, supplier order counts and lead
 * times; each lambda is created on first use and stored for reuse. The other nested classes each
 * carry the values one report step needs, such as a start date, a lookup dictionary or a running
 * profit total, and expose bound methods that filter rows or build DTOs from them. Return profit
 * follows one rule in two places: a return on or after an optional cutoff uses its stored profit
 * effect, and any other return uses its negated amount. AbcClassificationContext keeps running
 * state across calls, so its result depends on the order in which products are passed to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class ReportingService : IReportingService
    {
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Sums return amounts exactly as stored, with their sign kept.
            /// </summary>
            internal decimal InvoiceReturnAmount(JalneVik.Core.Entities.InvoiceReturn invoiceReturn)
            {
                return invoiceReturn.Amount;
            }

            /// <summary>
            /// Buckets a drawer movement by the hour that ReportDays.LocalHour gives for its date,
            /// so drawer totals line up with the other hour-keyed rows.
            /// </summary>
            internal int CashDrawerHour(JalneVik.Core.Entities.CashDrawerTransaction transaction)
            {
                return JalneVik.Application.Helpers.ReportDays.LocalHour(transaction.Date);
            }

            /// <summary>
            /// Collapses one hour group of drawer movements to the sum of their absolute amounts,
            /// so a withdrawal of -30 and a deposit of 20 in the same hour give 50, not -10. The
            /// lambda is built on the first call, stored in the field and reused for later groups.
            /// </summary>
            internal HourAmount<int, decimal> DailyProfitTotal(IGrouping<int, JalneVik.Core.Entities.CashDrawerTransaction> hourGroup)
            {
                return new HourAmount<int, decimal>(hourGroup.Key, Enumerable.Sum(hourGroup, CashDrawerAmountSelector ?? (CashDrawerAmountSelector = ((JalneVik.Core.Entities.CashDrawerTransaction transaction) => Math.Abs(transaction.Amount)))));
            }

            /// <summary>
            /// Same absolute-value projection that DailyProfitTotal caches, usable as a standalone
            /// selector.
            /// </summary>
            internal decimal AbsoluteDrawerAmount(JalneVik.Core.Entities.CashDrawerTransaction transaction)
            {
                return Math.Abs(transaction.Amount);
            }

            internal int HourKey(HourAmount<int, decimal> hourAmount)
            {
                return hourAmount.Hour;
            }

            /// <summary>
            /// Merges HourAmount rows that share an hour into one row by adding their amounts: hour
            /// 14 rows of 20 and 30 become one hour 14 row of 50. The group key is passed through
            /// unchanged.
            /// </summary>
            internal HourAmount<int, decimal> DailyProfitTotal(IGrouping<int, HourAmount<int, decimal>> hourGroup)
            {
                return new HourAmount<int, decimal>(hourGroup.Key, Enumerable.Sum(hourGroup, AmountTotalSelector ?? (AmountTotalSelector = ((HourAmount<int, decimal> hourAmount) => hourAmount.Amount))));
            }

            internal decimal HourAmountValue(HourAmount<int, decimal> hourAmount)
            {
                return hourAmount.Amount;
            }

            /// <summary>
            /// Adds the stored hour to the day's date before taking the local hour. A row for date
            /// D and hour 23 is therefore keyed by the local hour of D plus 23 hours, which can
            /// differ from 23 when the local offset is not zero.
            /// </summary>
            internal int LocalHourOf(DailyHourSales<DateTime, int, decimal, decimal, decimal> dayRow)
            {
                return JalneVik.Application.Helpers.ReportDays.LocalHour(dayRow.Date.AddHours(dayRow.Hour));
            }

            /// <summary>
            /// Folds all day rows that map to one local hour into a single HourSales and sums three
            /// columns separately; each of the three lambdas is cached on first use.
            /// </summary>
            internal HourSales<int, decimal, decimal, decimal> DailyAmountSummary(IGrouping<int, DailyHourSales<DateTime, int, decimal, decimal, decimal>> hourGroup)
            {
                return new HourSales<int, decimal, decimal, decimal>(hourGroup.Key, Enumerable.Sum(hourGroup, DaySalesRevenueSelector ?? (DaySalesRevenueSelector = ((DailyHourSales<DateTime, int, decimal, decimal, decimal> dayRow) => dayRow.TotalSales))), Enumerable.Sum(hourGroup, CashSalesSelector ?? (CashSalesSelector = ((DailyHourSales<DateTime, int, decimal, decimal, decimal> dayRow) => dayRow.CashSales))), Enumerable.Sum(hourGroup, DaySalesProfitSelector ?? (DaySalesProfitSelector = ((DailyHourSales<DateTime, int, decimal, decimal, decimal> dayRow) => dayRow.DebtSales))));
            }

            internal decimal TotalSalesOf(DailyHourSales<DateTime, int, decimal, decimal, decimal> dayRow)
            {
                return dayRow.TotalSales;
            }

            internal decimal CashSalesOf(DailyHourSales<DateTime, int, decimal, decimal, decimal> dayRow)
            {
                return dayRow.CashSales;
            }

            internal decimal DebtSalesOf(DailyHourSales<DateTime, int, decimal, decimal, decimal> dayRow)
            {
                return dayRow.DebtSales;
            }

            internal int HourSalesHour(HourSales<int, decimal, decimal, decimal> hourSales)
            {
                return hourSales.Hour;
            }

            internal int PeakHourKey(PeakHourDto peakHour)
            {
                return peakHour.Hour;
            }

            internal decimal DailyProfitAmount(ReportingService.DailyProfit dailyProfit)
            {
                return dailyProfit.Profit;
            }

            /// <summary>
            /// Builds one supplier's analytics row. Purchases and paid amount are sums over the
            /// group's orders, and ReceivedOrderCount counts orders whose status is Received.
            /// DeliveryRatePercent is that count over all orders, rounded to a whole percent: 3 of
            /// 4 gives 75. Math.Round without a mode rounds halves to even, so 1 of 8 gives 12. A
            /// supplier with no orders gets 0 rather than a division by zero.
            /// </summary>
            internal SupplierAnalyticsDto ToSupplierAnalytics(SupplierGroupRow<string, decimal, IEnumerable<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>>> supplier)
            {
                return new SupplierAnalyticsDto
                {
                    Name = supplier.Name,
                    TotalDebt = supplier.TotalDebt,
                    TotalPurchases = Enumerable.Sum(supplier.Orders, PurchaseOrderTotalSelector ?? (PurchaseOrderTotalSelector = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order) => order.Total))),
                    PaidAmount = Enumerable.Sum(supplier.Orders, PurchaseOrderPaidSelector ?? (PurchaseOrderPaidSelector = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order) => order.PaidAmount))),
                    OrderCount = Enumerable.Count(supplier.Orders),
                    ReceivedOrderCount = Enumerable.Count(supplier.Orders, PurchaseOrderOpenPredicate ?? (PurchaseOrderOpenPredicate = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order) => order.Status == PurchaseOrderStatus.Received))),
                    DeliveryRatePercent = Enumerable.Any(supplier.Orders) ? (int)Math.Round((double)Enumerable.Count(supplier.Orders, PendingOrderFilter ?? (PendingOrderFilter = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order) => order.Status == PurchaseOrderStatus.Received))) / Enumerable.Count(supplier.Orders) * 100.0) : 0
                };
            }

            internal decimal OrderTotal(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order)
            {
                return order.Total;
            }

            internal decimal OrderPaidAmount(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order)
            {
                return order.PaidAmount;
            }

            /// <summary>
            /// IsReceived and IsReceivedOrder apply the same status test. Status Received is a
            /// different test from the ReceivedDate checks used for performance figures.
            /// </summary>
            internal bool IsReceived(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order)
            {
                return order.Status == PurchaseOrderStatus.Received;
            }

            internal bool IsReceivedOrder(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order)
            {
                return order.Status == PurchaseOrderStatus.Received;
            }

            internal decimal SupplierTotalPurchases(SupplierAnalyticsDto supplierAnalytics)
            {
                return supplierAnalytics.TotalPurchases;
            }

            /// <summary>
            /// True when at least one order in the group has a received date. Only such groups give
            /// ToSupplierPerformance a non-empty list to average.
            /// </summary>
            internal bool HasReceivedOrders(SupplierGroupRow<string, decimal, IEnumerable<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>>> supplier)
            {
                return Enumerable.Any(supplier.Orders, AnyReceivedFilter ?? (AnyReceivedFilter = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order) => order.ReceivedDate.HasValue)));
            }

            internal bool HasReceivedDate(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order)
            {
                return order.ReceivedDate.HasValue;
            }

            /// <summary>
            /// Measures delivery over orders that have a received date; other orders are left out
            /// of both figures. Lead time is the received date minus the order date in fractional
            /// days, averaged. Reliability is the share of those orders received within 7 days, as
            /// a percent rounded to one decimal. Lead times of 3, 5 and 10 days average 6, and 2 of
            /// 3 on time gives 66.7. The group needs at least one dated order, because
            /// Enumerable.Average throws on an empty sequence.
            /// </summary>
            internal SupplierPerformanceDto ToSupplierPerformance(SupplierGroupRow<string, decimal, IEnumerable<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>>> supplier)
            {
                // Materialized once, so Average and Count read the same filtered list instead of
                // each running the filter again.
                List<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>> receivedOrders = Enumerable.ToList(Enumerable.Where(supplier.Orders, PurchaseOrderPendingPredicate ?? (PurchaseOrderPendingPredicate = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order) => order.ReceivedDate.HasValue))));
                return new SupplierPerformanceDto
                {
                    Name = supplier.Name,
                    AvgLeadTimeDays = Enumerable.Average(receivedOrders, LeadTimeSelector ?? (LeadTimeSelector = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order) => (order.ReceivedDate.Value - order.OrderDate).TotalDays))),
                    DeliveryReliabilityPct = Math.Round((double)Enumerable.Count(receivedOrders, OnTimeFilter ?? (OnTimeFilter = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order) => (order.ReceivedDate.Value - order.OrderDate).TotalDays <= 7.0))) / receivedOrders.Count * 100.0, 1)
                };
            }

            internal bool IsDelivered(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order)
            {
                return order.ReceivedDate.HasValue;
            }

            /// <summary>
            /// Reads ReceivedDate.Value without a check, so an order with no received date throws
            /// InvalidOperationException. Only apply it to orders that pass IsDelivered.
            /// </summary>
            internal double LeadTimeDays(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order)
            {
                return (order.ReceivedDate.Value - order.OrderDate).TotalDays;
            }

            internal bool IsOnTime(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> order)
            {
                // A lead time of exactly 7.0 days counts as on time; 7 days and one minute does
                // not. Like LeadTimeDays, it needs a received date.
                return (order.ReceivedDate.Value - order.OrderDate).TotalDays <= 7.0;
            }

            /// <summary>
            /// Keys product records by ProductId, the same key InvoiceLineProductId yields, so both
            /// row shapes can be matched on it.
            /// </summary>
            internal int ProductRecordId(ProductRecord<int, string, decimal, decimal, decimal, decimal> productRecord)
            {
                return productRecord.ProductId;
            }

            internal int InvoiceLineProductId(InvoiceLineRow<int, string, decimal, decimal, decimal, decimal, DateTime, decimal?> invoiceLine)
            {
                return invoiceLine.ProductId;
            }

            /// <summary>
            /// Keeps a product that sold a positive quantity, or whose revenue is nonzero in either
            /// direction. A product whose returns netted its quantity to zero still appears if
            /// money moved.
            /// </summary>
            internal bool HasSales(SoldProductDto soldProduct)
            {
                return soldProduct.Quantity > 0m || soldProduct.Revenue != 0m;
            }

            /// <summary>
            /// Changes the product in place and returns the same object. Units with zero net
            /// quantity are dropped, negative ones are kept, and the rest are ordered by
            /// ConversionFactor ascending, so a unit with factor 1 comes before one with factor 12.
            /// </summary>
            internal SoldProductDto SortUnits(SoldProductDto soldProduct)
            {
                soldProduct.Units = Enumerable
                    .Where(soldProduct.Units, NonZeroUnitFilter ?? (NonZeroUnitFilter = ((SoldUnitDto unit) => unit.Quantity != 0m)))
                    .OrderBy(SoldUnitQuantitySelector ?? (SoldUnitQuantitySelector = ((SoldUnitDto unit) => unit.ConversionFactor)))
                    .ToList();
                return soldProduct;
            }

            internal bool HasQuantity(SoldUnitDto unit)
            {
                return unit.Quantity != 0m;
            }

            internal decimal UnitConversionFactor(SoldUnitDto unit)
            {
                return unit.ConversionFactor;
            }

            internal decimal SoldQuantity(SoldProductDto soldProduct)
            {
                return soldProduct.Quantity;
            }

            internal DateTime PricePointDate(PricePointDto pricePoint)
            {
                return pricePoint.Date;
            }

            /// <summary>
            /// IsPositive and IsNegative are strict, so zero passes neither of them.
            /// </summary>
            internal bool IsPositive(int value)
            {
                return value > 0;
            }

            internal bool IsNegative(int value)
            {
                return value < 0;
            }

            internal int Negate(int value)
            {
                return -value;
            }

            internal int CategoryId(JalneVik.Core.Entities.Category category)
            {
                return category.Id;
            }

            internal string CategoryName(JalneVik.Core.Entities.Category category)
            {
                return category.Name;
            }

            internal int CategoryRecordId(CategoryRecord<int, string, int?, int?, string> categoryRecord)
            {
                return categoryRecord.Id;
            }

            internal int BrandId(JalneVik.Core.Entities.Brand brand)
            {
                return brand.Id;
            }

            internal string BrandName(JalneVik.Core.Entities.Brand brand)
            {
                return brand.Name;
            }

            /// <summary>
            /// Both brand row shapes expose ProductId, so they can be keyed or matched on it alike.
            /// </summary>
            internal int BrandRowProductId(BrandRow<int, string, string, string, decimal, decimal, decimal> brandRow)
            {
                return brandRow.ProductId;
            }

            internal int BrandDetailProductId(BrandDetailRow<int, string, string, string, decimal, decimal, decimal, DateTime, decimal?> brandDetailRow)
            {
                return brandDetailRow.ProductId;
            }

            /// <summary>
            /// Unlike HasSales, any nonzero quantity counts here, including a negative one.
            /// </summary>
            internal bool HasVariantSales(VariantSalesLineDto variantLine)
            {
                return variantLine.Quantity != 0m || variantLine.Revenue != 0m;
            }

            internal decimal VariantRevenue(VariantSalesLineDto variantLine)
            {
                return variantLine.Revenue;
            }
        }

        /// <summary>
        /// Per-report state read by the bound methods below. CutoffDate decides which return rows
        /// may use their stored profit effect.
        /// </summary>
        private sealed class ReportParameters
        {
            /// <summary>
            /// Null means there is no cutoff, so every return may use its stored effect.
            /// </summary>
            public DateTime? CutoffDate;
            public DateTime ReferenceDate;
            public DateTime StartDate;
            public JalneVikDbContext Context;
            public List<int> ProductIds;

            internal bool IsOnOrAfterCutoff(DateTime date)
            {
                // With no cutoff every date qualifies. Otherwise the test is inclusive: a return
                // dated exactly at the cutoff counts as on or after it.
                return !(CutoffDate == null) ? (date >= CutoffDate.Value) : true;
            }

            /// <summary>
            /// Builds a report row from one return: its date, the user id as text, the amount and
            /// the profit effect. Before the cutoff the effect is always minus the amount. On or
            /// after the cutoff the stored ProfitEffect is used, or minus the amount when none is
            /// stored. A return of 40 with a stored effect of -12 gives -12 after the cutoff and
            /// -40 before it.
            /// </summary>
            internal ReportingService.ReportRow BuildReturnEntry(UserReturnRow<DateTime, int, decimal, decimal?> returnRow)
            {
                DateTime date = returnRow.ReturnDate;
                string userId = returnRow.UserId.ToString();
                decimal amount = returnRow.Amount;
                decimal profitEffect;
                if (!IsOnOrAfterCutoff(returnRow.ReturnDate))
                {
                    profitEffect = -returnRow.Amount;
                }
                else
                {
                    decimal? storedEffect = returnRow.ProfitEffect;
                    profitEffect = ((storedEffect != null) ? (storedEffect!).GetValueOrDefault() : (-returnRow.Amount));
                }

                return new ReportingService.ReportRow(date, userId, amount, profitEffect);
            }
        }

        /// <summary>
        /// State for one dashboard build. The bound predicates split report rows and daily profits
        /// at StartDate into on-or-after and before, so each row falls on exactly one side.
        /// </summary>
        private sealed class DashboardContext
        {
            public DateTime StartDate;
            public DateTime EndDate;
            public DateTime ReportDay;
            public List<HourAmount<int, decimal>> ReturnAmounts;
            public List<PeakHourDto> PeakHours;
            public DateTime SelectedDate;

            internal bool IsOnOrAfterStart(ReportingService.ReportRow row)
            {
                return row.Date >= this.StartDate;
            }

            internal bool IsBeforeStart(ReportingService.ReportRow row)
            {
                return row.Date < this.StartDate;
            }

            internal bool IsProfitOnOrAfterStart(ReportingService.DailyProfit dailyProfit)
            {
                return dailyProfit.Date >= this.StartDate;
            }

            internal bool IsProfitBeforeStart(ReportingService.DailyProfit dailyProfit)
            {
                return dailyProfit.Date < this.StartDate;
            }

            /// <summary>
            /// Builds a peak-hour row from one hour group of invoices. Total sales come from
            /// InvoiceSales over all invoices, cash from InvoiceAmount over invoices passing
            /// IsCashInvoice, and debt from InvoiceTotalValue over those passing IsCardInvoice.
            /// Returns are found in ReturnAmounts by the same hour, or 0 when that hour had none.
            /// </summary>
            internal PeakHourDto CreatePeakHourDto(IGrouping<int, JalneVik.Core.Entities.Invoice> hourGroup)
            {
                // A new holder per group captures this group's key for the MatchesHour predicate.
                ReportingService.HourInvoiceContext hourContext = new ReportingService.HourInvoiceContext();
                hourContext.HourInvoices = hourGroup;
                return new PeakHourDto
                {
                    Hour = hourContext.HourInvoices.Key,
                    TotalSales = hourContext.HourInvoices.Sum(JalneVik.Application.Services.ReportingService.DelegateCache.Instance.InvoiceSales),
                    CashSales = hourContext.HourInvoices.Where(JalneVik.Application.Services.ReportingService.DelegateCache.Instance.IsCashInvoice).Sum(JalneVik.Application.Services.ReportingService.DelegateCache.Instance.InvoiceAmount),
                    DebtSales = hourContext.HourInvoices.Where(JalneVik.Application.Services.ReportingService.DelegateCache.Instance.IsCardInvoice).Sum(JalneVik.Application.Services.ReportingService.DelegateCache.Instance.InvoiceTotalValue),
                    ReturnSales = Enumerable.FirstOrDefault(this.ReturnAmounts, new Func<HourAmount<int, decimal>, bool>(hourContext.MatchesHour))?.Amount ?? decimal.Zero
                };
            }

            /// <summary>
            /// True for a return hour with no peak-hour row. Such hours had returns but appear in
            /// no invoice group. Each call scans PeakHours linearly.
            /// </summary>
            internal bool HasNoPeakHour(HourAmount<int, decimal> hourAmount)
            {
                ReportingService.HourMatchContext hourContext = new ReportingService.HourMatchContext();
                hourContext.HourlyAmount = hourAmount;
                return !this.PeakHours.Any(new Func<PeakHourDto, bool>(hourContext.MatchesHourAmount));
            }
        }

        private sealed class HourInvoiceContext
        {
            public IGrouping<int, JalneVik.Core.Entities.Invoice> HourInvoices;

            internal bool MatchesHour(HourAmount<int, decimal> hourAmount)
            {
                return hourAmount.Hour == this.HourInvoices.Key;
            }
        }

        private sealed class HourMatchContext
        {
            public HourAmount<int, decimal> HourlyAmount;

            internal bool MatchesHourAmount(PeakHourDto peakHour)
            {
                return peakHour.Hour == this.HourlyAmount.Hour;
            }
        }

        private sealed class DashboardPeriod
        {
            public KeyedAmount<int, decimal> Entry;
        }

        private sealed class HourHolder
        {
            public int Hour;
        }

        private sealed class DateRangeContext
        {
            /// <summary>
            /// Holds the bounds and the owning service for one date-range query.
            /// </summary>
            public DateTime FromDate;
            public DateTime ToDate;
            public ReportingService Service;
        }

        /// <summary>
        /// Holds the current and previous period bounds, the analytics result being filled, and the
        /// owning service. AbcClassificationContext reaches the service's localizer through Owner.
        /// </summary>
        private sealed class AnalyticsPeakContext
        {
            public DateTime PeriodStart;
            public DateTime PeriodEnd;
            public DateTime PreviousStart;
            public DateTime PreviousEnd;
            public AnalyticsDataDto Analytics;
            public ReportingService Owner;

            /// <summary>
            /// Same test as DashboardContext.HasNoPeakHour, made against Analytics.PeakHours.
            /// </summary>
            internal bool HasNoPeakHourMatch(HourAmount<int, decimal> hourAmount)
            {
                ReportingService.PeakHourRecordContext hourContext = new ReportingService.PeakHourRecordContext();
                hourContext.HourRecord = hourAmount;
                return !this.Analytics.PeakHours.Any(new Func<PeakHourDto, bool>(hourContext.MatchesHourOfRecord));
            }
        }

        /// <summary>
        /// Per-day source lists for the sales trend. Each list is searched linearly by date for
        /// every trend point, so the cost grows with the number of days times the number of rows.
        /// </summary>
        private sealed class ReturnSection
        {
            public List<DailyAmount<DateTime, decimal, decimal>> SalesEntries;
            public List<DailyAmount2<DateTime, decimal>> ReturnEntries;
            public List<DailySales<DateTime, decimal, decimal, int>> DailySalesEntries;
            public Dictionary<DateTime, decimal> ReturnsByDate;

            /// <summary>
            /// Builds the trend point for day date using exact DateTime equality, so rows must carry
            /// the same time of day as date or they are missed and read as 0. Profit is the day's
            /// sales profit, plus the ProfitEffect of its SalesEntries row, plus ReturnsByDate for
            /// that day, minus the ReturnEntries amount, which also fills AdditionalExpenses.
            /// Profit 100, effect -15, ReturnsByDate 5 and 20 from ReturnEntries give 100 - 15 + 5
            /// - 20 = 70.
            /// </summary>
            internal SalesTrendPointDto CreateSalesTrendPoint(DateTime date)
            {
                ReportingService.DateMatchContext dateContext = new ReportingService.DateMatchContext();
                dateContext.Date = date;
                DailyAmount<DateTime, decimal, decimal> salesEntry = this.SalesEntries.FirstOrDefault(new Func<DailyAmount<DateTime, decimal, decimal>, bool>(dateContext.MatchesDailyAmountDate));
                decimal returns = salesEntry?.Amount ?? decimal.Zero;
                // A missing day in any list, or in ReturnsByDate through GetValueOrDefault, adds 0
                // instead of failing.
                decimal additionalExpenses = this.ReturnEntries.FirstOrDefault(new Func<DailyAmount2<DateTime, decimal>, bool>(dateContext.MatchesDailyReturnDate))?.Amount ?? decimal.Zero;
                decimal salesProfit = this.DailySalesEntries.FirstOrDefault(new Func<DailySales<DateTime, decimal, decimal, int>, bool>(dateContext.MatchesDailySalesDate))?.Profit ?? decimal.Zero;
                return new SalesTrendPointDto
                {
                    Date = dateContext.Date,
                    Sales = this.DailySalesEntries.FirstOrDefault(new Func<DailySales<DateTime, decimal, decimal, int>, bool>(dateContext.MatchesDailySalesStart))?.Sales ?? decimal.Zero,
                    Profit = salesProfit + (salesEntry?.ProfitEffect ?? decimal.Zero) + this.ReturnsByDate.GetValueOrDefault(dateContext.Date) - additionalExpenses,
                    Returns = returns,
                    AdditionalExpenses = additionalExpenses,
                    InvoicesCount = this.DailySalesEntries.FirstOrDefault(new Func<DailySales<DateTime, decimal, decimal, int>, bool>(dateContext.MatchesDailySalesEnd))?.InvoicesCount ?? 0
                };
            }
        }

        private sealed class PeakHourSalesContext
        {
            public HourSales<int, decimal, decimal, decimal> SalesRecord;

            internal bool MatchesPeakHour(HourAmount<int, decimal> hourAmount)
            {
                return hourAmount.Hour == this.SalesRecord.Hour;
            }
        }

        private sealed class PeakHourRecordContext
        {
            public HourAmount<int, decimal> HourRecord;

            internal bool MatchesHourOfRecord(PeakHourDto peakHour)
            {
                return peakHour.Hour == this.HourRecord.Hour;
            }
        }

        private sealed class DateRangeHolder
        {
            public DateTime FromDateValue;
            public DateTime ToDateValue;
        }

        /// <summary>
        /// Captures one trend day. The five predicates all test exact equality with Date and
        /// differ only in the row type they take.
        /// </summary>
        private sealed class DateMatchContext
        {
            public DateTime Date;

            internal bool MatchesDailyAmountDate(DailyAmount<DateTime, decimal, decimal> dayRow)
            {
                return dayRow.Date == this.Date;
            }

            internal bool MatchesDailyReturnDate(DailyAmount2<DateTime, decimal> dayRow)
            {
                return dayRow.Date == this.Date;
            }

            internal bool MatchesDailySalesDate(DailySales<DateTime, decimal, decimal, int> dayRow)
            {
                return dayRow.Date == this.Date;
            }

            internal bool MatchesDailySalesStart(DailySales<DateTime, decimal, decimal, int> dayRow)
            {
                return dayRow.Date == this.Date;
            }

            internal bool MatchesDailySalesEnd(DailySales<DateTime, decimal, decimal, int> dayRow)
            {
                return dayRow.Date == this.Date;
            }
        }

        private sealed class PaymentSection
        {
            public decimal TotalAmount;

            /// <summary>
            /// Method is the enum name as text. Percentage is the amount over TotalAmount times
            /// 100, computed in decimal and then cast to double: 25 of 200 gives 12.5.
            /// </summary>
            internal PaymentMethodDto CreatePaymentMethodDto(PaymentAmount<PaymentType, decimal> paymentTotal)
            {
                return new PaymentMethodDto
                {
                    Method = paymentTotal.Method.ToString(),
                    Amount = paymentTotal.Amount,
                    Percentage = (double)(paymentTotal.Amount / this.TotalAmount * 100m)
                };
            }
        }

        /// <summary>
        /// Running state for classifying products by their cumulative share of profit. One instance
        /// must see each product once, in the intended order. Every call reads RunningProfit before
        /// adding its own profit.
        /// </summary>
        private sealed class AbcClassificationContext
        {
            public Dictionary<int, ReportingService.ProductInfo> ProductLookup;
            public decimal TotalProfit;
            public decimal RunningProfit;
            public bool FirstProduct;
            public ReportingService.AnalyticsPeakContext AnalyticsContext;

            /// <summary>
            /// Resolves the name and category from ProductLookup by key. A key missing from the
            /// dictionary throws KeyNotFoundException.
            /// </summary>
            internal NamedProfit<string, string, decimal> CreateNamedProfit(IdAmount<int, decimal> productProfit)
            {
                return new NamedProfit<string, string, decimal>(this.ProductLookup[productProfit.Key].Name, this.ProductLookup[productProfit.Key].CategoryName, productProfit.Profit);
            }

            internal AbcProductDto CreateAbcProductDto(NamedProfit<string, string, decimal> product)
            {
                string abcClass;
                // Non-positive profit always takes the Messages.mx label. It still adds to
                // RunningProfit, so a loss lowers the share that later products see.
                if (product.Profit <= 0m)
                {
                    abcClass = Localization.Messages.mx();
                }
                else
                {
                    // This is the share earned before this product, not including it. With
                    // TotalProfit 1000 and RunningProfit 750 the share is 0.75, below 0.8, so the
                    // product gets the cZ label even if its own profit carries the total past 80%.
                    // A share of 0.9 gives mY, and 0.95 or more gives mx. A TotalProfit of zero or
                    // less makes the share 0.
                    decimal shareBefore = (this.TotalProfit > 0m) ? (this.RunningProfit / this.TotalProfit) : 0m;
                    // FirstProduct is true only on the first call, whatever RunningProfit started
                    // at. It is cleared even when that first product had no profit.
                    if (this.FirstProduct || shareBefore < 0.8m)
                    {
                        abcClass = Localization.Messages.cZ();
                    }
                    else if (shareBefore < 0.95m)
                    {
                        abcClass = Localization.Messages.mY();
                    }
                    else
                    {
                        abcClass = Localization.Messages.mx();
                    }
                }

                // Updated after the label is chosen, so the next product's share includes this
                // product's profit.
                this.RunningProfit += product.Profit;
                this.FirstProduct = false;
                return new AbcProductDto
                {
                    Name = ((!string.IsNullOrEmpty(product.Name)) ? product.Name : this.AnalyticsContext.Owner.stringLocalizer.Get(Localization.Messages.my())),
                    Category = ((!string.IsNullOrEmpty(product.Category)) ? product.Category : this.AnalyticsContext.Owner.stringLocalizer.Get(Localization.Messages.EX())),
                    ProfitContribution = product.Profit,
                    Class = abcClass
                };
            }
        }

        private sealed class UserNameContext
        {
            public string UserName;

            internal bool MatchesUserName(KeyCountAmount<string, int, decimal> userTotals)
            {
                return userTotals.UserId == this.UserName;
            }
        }

        /// <summary>
        /// Captures one user id so the predicates can match count-and-amount rows of either shape
        /// for that user.
        /// </summary>
        private sealed class UserIdContext
        {
            public int UserId;

            internal bool MatchesUserId(IdCountAmount<int, int, decimal> userTotals)
            {
                return userTotals.UserId == this.UserId;
            }

            internal bool MatchesUserIdOfSales(KeyCountAmount<int, int, decimal> userTotals)
            {
                return userTotals.UserId == this.UserId;
            }
        }

        private sealed class CustomerSection
        {
            public DateTime Date2;
            public List<int> UserIds;
        }

        private sealed class CategoryLookupContext
        {
            public Dictionary<int, ReportingService.ProductInfo> CategoryLookup;

            /// <summary>
            /// Maps a product key to its category id and category name as a tuple, which can serve
            /// as a grouping key. A null category id stays null. A key missing from CategoryLookup
            /// throws.
            /// </summary>
            internal (int?, string) CreateCategoryKey(CategoryProfit<int, decimal, decimal, decimal> productTotals)
            {
                return (this.CategoryLookup[productTotals.Key].CategoryId, this.CategoryLookup[productTotals.Key].CategoryName);
            }
        }

        private sealed class ExpenseSection
        {
            public List<HourAmount<int, decimal>> ReturnAmounts;

            /// <summary>
            /// Same peak-hour shape as DashboardContext.CreatePeakHourDto. Here the hour totals are
            /// copied as already summed, and only the returns are looked up by hour, 0 if absent.
            /// </summary>
            internal PeakHourDto CreatePeakHourDtoFromSales(HourSales<int, decimal, decimal, decimal> hourSales)
            {
                ReportingService.PeakHourSalesContext hourContext = new ReportingService.PeakHourSalesContext();
                hourContext.SalesRecord = hourSales;
                return new PeakHourDto
                {
                    Hour = hourContext.SalesRecord.Hour,
                    TotalSales = hourContext.SalesRecord.TotalSales,
                    CashSales = hourContext.SalesRecord.CashSales,
                    DebtSales = hourContext.SalesRecord.DebtSales,
                    ReturnSales = Enumerable.FirstOrDefault(this.ReturnAmounts, new Func<HourAmount<int, decimal>, bool>(hourContext.MatchesPeakHour))?.Amount ?? decimal.Zero
                };
            }
        }

        /// <summary>
        /// Gathers per-product sale rows keyed by product id while lines are processed.
        /// </summary>
        private sealed class ProductSalesContext
        {
            public DateTime ReportTime;
            public DateTime Cutoff;
            public Dictionary<int, ReportingService.ProductInfo> ProductLookup;
            public Dictionary<int, SoldProductDto> ProductSales;
            public ReportingService Service;

            /// <summary>
            /// Get-or-add: the first request for an id creates a row from ProductLookup and stores
            /// it. Later requests return that same object, so amounts added to it accumulate. The
            /// id must be in ProductLookup, or the indexer throws.
            /// </summary>
            internal SoldProductDto GetOrCreateProductSales(int productId)
            {
                if (this.ProductSales.TryGetValue(productId, out SoldProductDto result))
                {
                    return result;
                }

                SoldProductDto soldProduct = new SoldProductDto
                {
                    ProductId = productId,
                    Name = ((!string.IsNullOrEmpty(this.ProductLookup[productId].Name)) ? this.ProductLookup[productId].Name : this.Service.stringLocalizer.Get(Localization.Messages.my())),
                    CategoryName = ((!string.IsNullOrEmpty(this.ProductLookup[productId].CategoryName)) ? this.ProductLookup[productId].CategoryName : this.Service.stringLocalizer.Get(Localization.Messages.EX())),
                    BaseUnitName = this.ProductLookup[productId].BaseUnitName
                };

                this.ProductSales[productId] = soldProduct;
                return soldProduct;
            }
        }

        private sealed class SoldUnitClosure
        {
            public string UnitName;
            public decimal ConversionFactor;

            /// <summary>
            /// A unit matches only when both name and conversion factor are equal. The same unit
            /// name at factors 6 and 12 therefore stays as two rows.
            /// </summary>
            internal bool MatchesUnit(SoldUnitDto unit)
            {
                return unit.UnitName == this.UnitName && unit.ConversionFactor == this.ConversionFactor;
            }
        }

        private sealed partial class ProfitCalculator
        {
            public IQueryable<int> Products;
            public DateTime? CutoffDate;
            public Dictionary<int, decimal> OtherIncomeByInvoice;
            public Func<InvoiceReturnRow<int, DateTime, decimal, decimal?>, decimal> ProfitEffectSelector;

            /// <summary>
            /// Totals the profit effect of every return in one int-keyed group through
            /// GetProfitEffect. The delegate is cached in ProfitEffectSelector on first use.
            /// </summary>
            internal decimal SumProfitEffects(IGrouping<int, InvoiceReturnRow<int, DateTime, decimal, decimal?>> invoiceReturns)
            {
                return Enumerable.Sum(invoiceReturns, ProfitEffectSelector ?? (ProfitEffectSelector = ((InvoiceReturnRow<int, DateTime, decimal, decimal?> returnRow) => GetProfitEffect(returnRow))));
            }

            /// <summary>
            /// Same cutoff rule as ReportParameters.BuildReturnEntry, with the test written the
            /// other way round. With no cutoff, or for a return on or after it, the stored effect
            /// is used, falling back to minus the amount; earlier returns always use minus the
            /// amount. A return of 25 with a stored effect of -8 contributes -8 after the cutoff
            /// and -25 before it. After the cutoff it also contributes -25 when no effect is
            /// stored.
            /// </summary>
            internal decimal GetProfitEffect(InvoiceReturnRow<int, DateTime, decimal, decimal?> returnRow)
            {
                if (!(CutoffDate != null) || returnRow.ReturnDate >= CutoffDate!.Value)
                {
                    decimal? storedEffect = returnRow.ProfitEffect;
                    return (storedEffect != null) ? (storedEffect!).GetValueOrDefault() : (-returnRow.Amount);
                }

                return -returnRow.Amount;
            }
        }
    }
}
