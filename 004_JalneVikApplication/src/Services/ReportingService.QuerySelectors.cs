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
            internal decimal InvoiceReturnAmount(JalneVik.Core.Entities.InvoiceReturn ac)
            {
                return ac.Amount;
            }

            /// <summary>
            /// Buckets a drawer movement by the hour that ReportDays.LocalHour gives for its date,
            /// so drawer totals line up with the other hour-keyed rows.
            /// </summary>
            internal int CashDrawerHour(JalneVik.Core.Entities.CashDrawerTransaction ac)
            {
                return JalneVik.Application.Helpers.ReportDays.LocalHour(ac.Date);
            }

            /// <summary>
            /// Collapses one hour group of drawer movements to the sum of their absolute amounts,
            /// so a withdrawal of -30 and a deposit of 20 in the same hour give 50, not -10. The
            /// lambda is built on the first call, stored in the field and reused for later groups.
            /// </summary>
            internal HourAmount<int, decimal> DailyProfitTotal(IGrouping<int, JalneVik.Core.Entities.CashDrawerTransaction> ac)
            {
                return new HourAmount<int, decimal>(ac.Key, Enumerable.Sum(ac, CashDrawerAmountSelector ?? (CashDrawerAmountSelector = ((JalneVik.Core.Entities.CashDrawerTransaction ac) => Math.Abs(ac.Amount)))));
            }

            /// <summary>
            /// Same absolute-value projection that DailyProfitTotal caches, usable as a standalone
            /// selector.
            /// </summary>
            internal decimal AbsoluteDrawerAmount(JalneVik.Core.Entities.CashDrawerTransaction ac)
            {
                return Math.Abs(ac.Amount);
            }

            internal int HourKey(HourAmount<int, decimal> ac)
            {
                return ac.Hour;
            }

            /// <summary>
            /// Merges HourAmount rows that share an hour into one row by adding their amounts: hour
            /// 14 rows of 20 and 30 become one hour 14 row of 50. The group key is passed through
            /// unchanged.
            /// </summary>
            internal HourAmount<int, decimal> DailyProfitTotal(IGrouping<int, HourAmount<int, decimal>> ac)
            {
                return new HourAmount<int, decimal>(ac.Key, Enumerable.Sum(ac, AmountTotalSelector ?? (AmountTotalSelector = ((HourAmount<int, decimal> ac) => ac.Amount))));
            }

            internal decimal HourAmountValue(HourAmount<int, decimal> ac)
            {
                return ac.Amount;
            }

            /// <summary>
            /// Adds the stored hour to the day's date before taking the local hour. A row for date
            /// D and hour 23 is therefore keyed by the local hour of D plus 23 hours, which can
            /// differ from 23 when the local offset is not zero.
            /// </summary>
            internal int LocalHourOf(DailyHourSales<DateTime, int, decimal, decimal, decimal> ac)
            {
                return JalneVik.Application.Helpers.ReportDays.LocalHour(ac.Date.AddHours(ac.Hour));
            }

            /// <summary>
            /// Folds all day rows that map to one local hour into a single HourSales and sums three
            /// columns separately; each of the three lambdas is cached on first use.
            /// </summary>
            internal HourSales<int, decimal, decimal, decimal> DailyAmountSummary(IGrouping<int, DailyHourSales<DateTime, int, decimal, decimal, decimal>> ac)
            {
                return new HourSales<int, decimal, decimal, decimal>(ac.Key, Enumerable.Sum(ac, DaySalesRevenueSelector ?? (DaySalesRevenueSelector = ((DailyHourSales<DateTime, int, decimal, decimal, decimal> ac) => ac.TotalSales))), Enumerable.Sum(ac, CashSalesSelector ?? (CashSalesSelector = ((DailyHourSales<DateTime, int, decimal, decimal, decimal> ac) => ac.CashSales))), Enumerable.Sum(ac, DaySalesProfitSelector ?? (DaySalesProfitSelector = ((DailyHourSales<DateTime, int, decimal, decimal, decimal> ac) => ac.DebtSales))));
            }

            internal decimal TotalSalesOf(DailyHourSales<DateTime, int, decimal, decimal, decimal> ac)
            {
                return ac.TotalSales;
            }

            internal decimal CashSalesOf(DailyHourSales<DateTime, int, decimal, decimal, decimal> ac)
            {
                return ac.CashSales;
            }

            internal decimal DebtSalesOf(DailyHourSales<DateTime, int, decimal, decimal, decimal> ac)
            {
                return ac.DebtSales;
            }

            internal int HourSalesHour(HourSales<int, decimal, decimal, decimal> ac)
            {
                return ac.Hour;
            }

            internal int PeakHourKey(PeakHourDto ac)
            {
                return ac.Hour;
            }

            internal decimal DailyProfitAmount(ReportingService.DailyProfit ac)
            {
                return ac.Profit;
            }

            /// <summary>
            /// Builds one supplier's analytics row. Purchases and paid amount are sums over the
            /// group's orders, and ReceivedOrderCount counts orders whose status is Received.
            /// DeliveryRatePercent is that count over all orders, rounded to a whole percent: 3 of
            /// 4 gives 75. Math.Round without a mode rounds halves to even, so 1 of 8 gives 12. A
            /// supplier with no orders gets 0 rather than a division by zero.
            /// </summary>
            internal SupplierAnalyticsDto ToSupplierAnalytics(SupplierGroupRow<string, decimal, IEnumerable<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>>> ac)
            {
                return new SupplierAnalyticsDto
                {
                    Name = ac.Name,
                    TotalDebt = ac.TotalDebt,
                    TotalPurchases = Enumerable.Sum(ac.Orders, PurchaseOrderTotalSelector ?? (PurchaseOrderTotalSelector = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac) => ac.Total))),
                    PaidAmount = Enumerable.Sum(ac.Orders, PurchaseOrderPaidSelector ?? (PurchaseOrderPaidSelector = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac) => ac.PaidAmount))),
                    OrderCount = Enumerable.Count(ac.Orders),
                    ReceivedOrderCount = Enumerable.Count(ac.Orders, PurchaseOrderOpenPredicate ?? (PurchaseOrderOpenPredicate = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac) => ac.Status == PurchaseOrderStatus.Received))),
                    DeliveryRatePercent = Enumerable.Any(ac.Orders) ? (int)Math.Round((double)Enumerable.Count(ac.Orders, PendingOrderFilter ?? (PendingOrderFilter = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac) => ac.Status == PurchaseOrderStatus.Received))) / Enumerable.Count(ac.Orders) * 100.0) : 0
                };
            }

            internal decimal OrderTotal(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac)
            {
                return ac.Total;
            }

            internal decimal OrderPaidAmount(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac)
            {
                return ac.PaidAmount;
            }

            /// <summary>
            /// IsReceived and IsReceivedOrder apply the same status test. Status Received is a
            /// different test from the ReceivedDate checks used for performance figures.
            /// </summary>
            internal bool IsReceived(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac)
            {
                return ac.Status == PurchaseOrderStatus.Received;
            }

            internal bool IsReceivedOrder(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac)
            {
                return ac.Status == PurchaseOrderStatus.Received;
            }

            internal decimal SupplierTotalPurchases(SupplierAnalyticsDto ac)
            {
                return ac.TotalPurchases;
            }

            /// <summary>
            /// True when at least one order in the group has a received date. Only such groups give
            /// ToSupplierPerformance a non-empty list to average.
            /// </summary>
            internal bool HasReceivedOrders(SupplierGroupRow<string, decimal, IEnumerable<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>>> ac)
            {
                return Enumerable.Any(ac.Orders, AnyReceivedFilter ?? (AnyReceivedFilter = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac) => ac.ReceivedDate.HasValue)));
            }

            internal bool HasReceivedDate(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac)
            {
                return ac.ReceivedDate.HasValue;
            }

            /// <summary>
            /// Measures delivery over orders that have a received date; other orders are left out
            /// of both figures. Lead time is the received date minus the order date in fractional
            /// days, averaged. Reliability is the share of those orders received within 7 days, as
            /// a percent rounded to one decimal. Lead times of 3, 5 and 10 days average 6, and 2 of
            /// 3 on time gives 66.7. The group needs at least one dated order, because
            /// Enumerable.Average throws on an empty sequence.
            /// </summary>
            internal SupplierPerformanceDto ToSupplierPerformance(SupplierGroupRow<string, decimal, IEnumerable<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>>> ac)
            {
                // Materialized once, so Average and Count read the same filtered list instead of
                // each running the filter again.
                List<OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?>> ad = Enumerable.ToList(Enumerable.Where(ac.Orders, PurchaseOrderPendingPredicate ?? (PurchaseOrderPendingPredicate = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac) => ac.ReceivedDate.HasValue))));
                return new SupplierPerformanceDto
                {
                    Name = ac.Name,
                    AvgLeadTimeDays = Enumerable.Average(ad, LeadTimeSelector ?? (LeadTimeSelector = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac) => (ac.ReceivedDate.Value - ac.OrderDate).TotalDays))),
                    DeliveryReliabilityPct = Math.Round((double)Enumerable.Count(ad, OnTimeFilter ?? (OnTimeFilter = ((OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac) => (ac.ReceivedDate.Value - ac.OrderDate).TotalDays <= 7.0))) / ad.Count * 100.0, 1)
                };
            }

            internal bool IsDelivered(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac)
            {
                return ac.ReceivedDate.HasValue;
            }

            /// <summary>
            /// Reads ReceivedDate.Value without a check, so an order with no received date throws
            /// InvalidOperationException. Only apply it to orders that pass IsDelivered.
            /// </summary>
            internal double LeadTimeDays(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac)
            {
                return (ac.ReceivedDate.Value - ac.OrderDate).TotalDays;
            }

            internal bool IsOnTime(OrderLine<decimal, decimal, PurchaseOrderStatus, DateTime, DateTime?> ac)
            {
                // A lead time of exactly 7.0 days counts as on time; 7 days and one minute does
                // not. Like LeadTimeDays, it needs a received date.
                return (ac.ReceivedDate.Value - ac.OrderDate).TotalDays <= 7.0;
            }

            /// <summary>
            /// Keys product records by ProductId, the same key InvoiceLineProductId yields, so both
            /// row shapes can be matched on it.
            /// </summary>
            internal int ProductRecordId(ProductRecord<int, string, decimal, decimal, decimal, decimal> ac)
            {
                return ac.ProductId;
            }

            internal int InvoiceLineProductId(InvoiceLineRow<int, string, decimal, decimal, decimal, decimal, DateTime, decimal?> ac)
            {
                return ac.ProductId;
            }

            /// <summary>
            /// Keeps a product that sold a positive quantity, or whose revenue is nonzero in either
            /// direction. A product whose returns netted its quantity to zero still appears if
            /// money moved.
            /// </summary>
            internal bool HasSales(SoldProductDto ac)
            {
                return ac.Quantity > 0m || ac.Revenue != 0m;
            }

            /// <summary>
            /// Changes the product in place and returns the same object. Units with zero net
            /// quantity are dropped, negative ones are kept, and the rest are ordered by
            /// ConversionFactor ascending, so a unit with factor 1 comes before one with factor 12.
            /// </summary>
            internal SoldProductDto SortUnits(SoldProductDto ac)
            {
                ac.Units = Enumerable
                    .Where(ac.Units, NonZeroUnitFilter ?? (NonZeroUnitFilter = ((SoldUnitDto ac) => ac.Quantity != 0m)))
                    .OrderBy(SoldUnitQuantitySelector ?? (SoldUnitQuantitySelector = ((SoldUnitDto ac) => ac.ConversionFactor)))
                    .ToList();
                return ac;
            }

            internal bool HasQuantity(SoldUnitDto ac)
            {
                return ac.Quantity != 0m;
            }

            internal decimal UnitConversionFactor(SoldUnitDto ac)
            {
                return ac.ConversionFactor;
            }

            internal decimal SoldQuantity(SoldProductDto ac)
            {
                return ac.Quantity;
            }

            internal DateTime PricePointDate(PricePointDto ac)
            {
                return ac.Date;
            }

            /// <summary>
            /// IsPositive and IsNegative are strict, so zero passes neither of them.
            /// </summary>
            internal bool IsPositive(int ac)
            {
                return ac > 0;
            }

            internal bool IsNegative(int ac)
            {
                return ac < 0;
            }

            internal int Negate(int ac)
            {
                return -ac;
            }

            internal int CategoryId(JalneVik.Core.Entities.Category ac)
            {
                return ac.Id;
            }

            internal string CategoryName(JalneVik.Core.Entities.Category ac)
            {
                return ac.Name;
            }

            internal int CategoryRecordId(CategoryRecord<int, string, int?, int?, string> ac)
            {
                return ac.Id;
            }

            internal int BrandId(JalneVik.Core.Entities.Brand ac)
            {
                return ac.Id;
            }

            internal string BrandName(JalneVik.Core.Entities.Brand ac)
            {
                return ac.Name;
            }

            /// <summary>
            /// Both brand row shapes expose ProductId, so they can be keyed or matched on it alike.
            /// </summary>
            internal int BrandRowProductId(BrandRow<int, string, string, string, decimal, decimal, decimal> ac)
            {
                return ac.ProductId;
            }

            internal int BrandDetailProductId(BrandDetailRow<int, string, string, string, decimal, decimal, decimal, DateTime, decimal?> ac)
            {
                return ac.ProductId;
            }

            /// <summary>
            /// Unlike HasSales, any nonzero quantity counts here, including a negative one.
            /// </summary>
            internal bool HasVariantSales(VariantSalesLineDto ac)
            {
                return ac.Quantity != 0m || ac.Revenue != 0m;
            }

            internal decimal VariantRevenue(VariantSalesLineDto ac)
            {
                return ac.Revenue;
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

            internal bool IsOnOrAfterCutoff(DateTime ac)
            {
                // With no cutoff every date qualifies. Otherwise the test is inclusive: a return
                // dated exactly at the cutoff counts as on or after it.
                return !(CutoffDate == null) ? (ac >= CutoffDate.Value) : true;
            }

            /// <summary>
            /// Builds a report row from one return: its date, the user id as text, the amount and
            /// the profit effect. Before the cutoff the effect is always minus the amount. On or
            /// after the cutoff the stored ProfitEffect is used, or minus the amount when none is
            /// stored. A return of 40 with a stored effect of -12 gives -12 after the cutoff and
            /// -40 before it.
            /// </summary>
            internal ReportingService.ReportRow BuildReturnEntry(InvoiceReturnRow2<DateTime, int, decimal, decimal?> ac)
            {
                DateTime af = ac.ReturnDate;
                string ag = ac.UserId.ToString();
                decimal ah = ac.Amount;
                decimal ai;
                if (!IsOnOrAfterCutoff(ac.ReturnDate))
                {
                    ai = -ac.Amount;
                }
                else
                {
                    decimal? ae = ac.ProfitEffect;
                    ai = ((ae != null) ? (ae!).GetValueOrDefault() : (-ac.Amount));
                }

                return new ReportingService.ReportRow(af, ag, ah, ai);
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

            internal bool IsOnOrAfterStart(ReportingService.ReportRow ac)
            {
                return ac.Date >= this.StartDate;
            }

            internal bool IsBeforeStart(ReportingService.ReportRow ac)
            {
                return ac.Date < this.StartDate;
            }

            internal bool IsProfitOnOrAfterStart(ReportingService.DailyProfit ac)
            {
                return ac.Date >= this.StartDate;
            }

            internal bool IsProfitBeforeStart(ReportingService.DailyProfit ac)
            {
                return ac.Date < this.StartDate;
            }

            /// <summary>
            /// Builds a peak-hour row from one hour group of invoices. Total sales come from
            /// InvoiceSales over all invoices, cash from InvoiceAmount over invoices passing
            /// IsCashInvoice, and debt from InvoiceTotalValue over those passing IsCardInvoice.
            /// Returns are found in ReturnAmounts by the same hour, or 0 when that hour had none.
            /// </summary>
            internal PeakHourDto CreatePeakHourDto(IGrouping<int, JalneVik.Core.Entities.Invoice> ac)
            {
                // A new holder per group captures this group's key for the MatchesHour predicate.
                ReportingService.HourInvoiceContext ad = new ReportingService.HourInvoiceContext();
                ad.HourInvoices = ac;
                return new PeakHourDto
                {
                    Hour = ad.HourInvoices.Key,
                    TotalSales = ad.HourInvoices.Sum(JalneVik.Application.Services.ReportingService.DelegateCache.Instance.InvoiceSales),
                    CashSales = ad.HourInvoices.Where(JalneVik.Application.Services.ReportingService.DelegateCache.Instance.IsCashInvoice).Sum(JalneVik.Application.Services.ReportingService.DelegateCache.Instance.InvoiceAmount),
                    DebtSales = ad.HourInvoices.Where(JalneVik.Application.Services.ReportingService.DelegateCache.Instance.IsCardInvoice).Sum(JalneVik.Application.Services.ReportingService.DelegateCache.Instance.InvoiceTotalValue),
                    ReturnSales = Enumerable.FirstOrDefault(this.ReturnAmounts, new Func<HourAmount<int, decimal>, bool>(ad.MatchesHour))?.Amount ?? decimal.Zero
                };
            }

            /// <summary>
            /// True for a return hour with no peak-hour row. Such hours had returns but appear in
            /// no invoice group. Each call scans PeakHours linearly.
            /// </summary>
            internal bool HasNoPeakHour(HourAmount<int, decimal> ac)
            {
                ReportingService.HourMatchContext ad = new ReportingService.HourMatchContext();
                ad.HourlyAmount = ac;
                return !this.PeakHours.Any(new Func<PeakHourDto, bool>(ad.MatchesHourAmount));
            }
        }

        private sealed class HourInvoiceContext
        {
            public IGrouping<int, JalneVik.Core.Entities.Invoice> HourInvoices;

            internal bool MatchesHour(HourAmount<int, decimal> ac)
            {
                return ac.Hour == this.HourInvoices.Key;
            }
        }

        private sealed class HourMatchContext
        {
            public HourAmount<int, decimal> HourlyAmount;

            internal bool MatchesHourAmount(PeakHourDto ac)
            {
                return ac.Hour == this.HourlyAmount.Hour;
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
            internal bool HasNoPeakHourMatch(HourAmount<int, decimal> ac)
            {
                ReportingService.PeakHourRecordContext ad = new ReportingService.PeakHourRecordContext();
                ad.HourRecord = ac;
                return !this.Analytics.PeakHours.Any(new Func<PeakHourDto, bool>(ad.MatchesHourOfRecord));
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
            /// Builds the trend point for day ac using exact DateTime equality, so rows must carry
            /// the same time of day as ac or they are missed and read as 0. Profit is the day's
            /// sales profit, plus the ProfitEffect of its SalesEntries row, plus ReturnsByDate for
            /// that day, minus the ReturnEntries amount, which also fills AdditionalExpenses.
            /// Profit 100, effect -15, ReturnsByDate 5 and 20 from ReturnEntries give 100 - 15 + 5
            /// - 20 = 70.
            /// </summary>
            internal SalesTrendPointDto CreateSalesTrendPoint(DateTime ac)
            {
                ReportingService.DateMatchContext ad = new ReportingService.DateMatchContext();
                ad.Date3 = ac;
                DailyAmount<DateTime, decimal, decimal> ae = this.SalesEntries.FirstOrDefault(new Func<DailyAmount<DateTime, decimal, decimal>, bool>(ad.MatchesDailyAmountDate));
                decimal af = ae?.Amount ?? decimal.Zero;
                // A missing day in any list, or in ReturnsByDate through GetValueOrDefault, adds 0
                // instead of failing.
                decimal ag = this.ReturnEntries.FirstOrDefault(new Func<DailyAmount2<DateTime, decimal>, bool>(ad.MatchesDailyReturnDate))?.Amount ?? decimal.Zero;
                decimal ah = this.DailySalesEntries.FirstOrDefault(new Func<DailySales<DateTime, decimal, decimal, int>, bool>(ad.MatchesDailySalesDate))?.Profit ?? decimal.Zero;
                return new SalesTrendPointDto
                {
                    Date = ad.Date3,
                    Sales = this.DailySalesEntries.FirstOrDefault(new Func<DailySales<DateTime, decimal, decimal, int>, bool>(ad.MatchesDailySalesStart))?.Sales ?? decimal.Zero,
                    Profit = ah + (ae?.ProfitEffect ?? decimal.Zero) + this.ReturnsByDate.GetValueOrDefault(ad.Date3) - ag,
                    Returns = af,
                    AdditionalExpenses = ag,
                    InvoicesCount = this.DailySalesEntries.FirstOrDefault(new Func<DailySales<DateTime, decimal, decimal, int>, bool>(ad.MatchesDailySalesEnd))?.InvoicesCount ?? 0
                };
            }
        }

        private sealed class PeakHourSalesContext
        {
            public HourSales<int, decimal, decimal, decimal> SalesRecord;

            internal bool MatchesPeakHour(HourAmount<int, decimal> ac)
            {
                return ac.Hour == this.SalesRecord.Hour;
            }
        }

        private sealed class PeakHourRecordContext
        {
            public HourAmount<int, decimal> HourRecord;

            internal bool MatchesHourOfRecord(PeakHourDto ac)
            {
                return ac.Hour == this.HourRecord.Hour;
            }
        }

        private sealed class DateRangeHolder
        {
            public DateTime FromDateValue;
            public DateTime ToDateValue;
        }

        /// <summary>
        /// Captures one trend day. The five predicates all test exact equality with Date3 and
        /// differ only in the row type they take.
        /// </summary>
        private sealed class DateMatchContext
        {
            public DateTime Date3;

            internal bool MatchesDailyAmountDate(DailyAmount<DateTime, decimal, decimal> ac)
            {
                return ac.Date == this.Date3;
            }

            internal bool MatchesDailyReturnDate(DailyAmount2<DateTime, decimal> ac)
            {
                return ac.Date == this.Date3;
            }

            internal bool MatchesDailySalesDate(DailySales<DateTime, decimal, decimal, int> ac)
            {
                return ac.Date == this.Date3;
            }

            internal bool MatchesDailySalesStart(DailySales<DateTime, decimal, decimal, int> ac)
            {
                return ac.Date == this.Date3;
            }

            internal bool MatchesDailySalesEnd(DailySales<DateTime, decimal, decimal, int> ac)
            {
                return ac.Date == this.Date3;
            }
        }

        private sealed class PaymentSection
        {
            public decimal TotalAmount;

            /// <summary>
            /// Method is the enum name as text. Percentage is the amount over TotalAmount times
            /// 100, computed in decimal and then cast to double: 25 of 200 gives 12.5.
            /// </summary>
            internal PaymentMethodDto CreatePaymentMethodDto(PaymentAmount<PaymentType, decimal> ac)
            {
                return new PaymentMethodDto
                {
                    Method = ac.Method.ToString(),
                    Amount = ac.Amount,
                    Percentage = (double)(ac.Amount / this.TotalAmount * 100m)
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
            internal NamedProfit<string, string, decimal> CreateNamedProfit(IdAmount<int, decimal> ac)
            {
                return new NamedProfit<string, string, decimal>(this.ProductLookup[ac.Key].Name, this.ProductLookup[ac.Key].CategoryName, ac.Profit);
            }

            internal AbcProductDto CreateAbcProductDto(NamedProfit<string, string, decimal> ac)
            {
                string ad;
                // Non-positive profit always takes the Messages.mx label. It still adds to
                // RunningProfit, so a loss lowers the share that later products see.
                if (ac.Profit <= 0m)
                {
                    ad = Localization.Messages.mx();
                }
                else
                {
                    // This is the share earned before this product, not including it. With
                    // TotalProfit 1000 and RunningProfit 750 the share is 0.75, below 0.8, so the
                    // product gets the cZ label even if its own profit carries the total past 80%.
                    // A share of 0.9 gives mY, and 0.95 or more gives mx. A TotalProfit of zero or
                    // less makes the share 0.
                    decimal ae = (this.TotalProfit > 0m) ? (this.RunningProfit / this.TotalProfit) : 0m;
                    // FirstProduct is true only on the first call, whatever RunningProfit started
                    // at. It is cleared even when that first product had no profit.
                    if (this.FirstProduct || ae < 0.8m)
                    {
                        ad = Localization.Messages.cZ();
                    }
                    else if (ae < 0.95m)
                    {
                        ad = Localization.Messages.mY();
                    }
                    else
                    {
                        ad = Localization.Messages.mx();
                    }
                }

                // Updated after the label is chosen, so the next product's share includes this
                // product's profit.
                this.RunningProfit += ac.Profit;
                this.FirstProduct = false;
                return new AbcProductDto
                {
                    Name = ((!string.IsNullOrEmpty(ac.Name)) ? ac.Name : this.AnalyticsContext.Owner.stringLocalizer.Get(Localization.Messages.my())),
                    Category = ((!string.IsNullOrEmpty(ac.Category)) ? ac.Category : this.AnalyticsContext.Owner.stringLocalizer.Get(Localization.Messages.EX())),
                    ProfitContribution = ac.Profit,
                    Class = ad
                };
            }
        }

        private sealed class UserNameContext
        {
            public string UserName;

            internal bool MatchesUserName(KeyCountAmount<string, int, decimal> ac)
            {
                return ac.UserId == this.UserName;
            }
        }

        /// <summary>
        /// Captures one user id so the predicates can match count-and-amount rows of either shape
        /// for that user.
        /// </summary>
        private sealed class UserIdContext
        {
            public int UserId3;

            internal bool MatchesUserId(IdCountAmount<int, int, decimal> ac)
            {
                return ac.UserId == this.UserId3;
            }

            internal bool MatchesUserIdOfSales(KeyCountAmount<int, int, decimal> ac)
            {
                return ac.UserId == this.UserId3;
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
            internal (int?, string) CreateCategoryKey(CategoryProfit<int, decimal, decimal, decimal> ac)
            {
                return (this.CategoryLookup[ac.Key].CategoryId, this.CategoryLookup[ac.Key].CategoryName);
            }
        }

        private sealed class ExpenseSection
        {
            public List<HourAmount<int, decimal>> ReturnAmounts;

            /// <summary>
            /// Same peak-hour shape as DashboardContext.CreatePeakHourDto. Here the hour totals are
            /// copied as already summed, and only the returns are looked up by hour, 0 if absent.
            /// </summary>
            internal PeakHourDto CreatePeakHourDtoFromSales(HourSales<int, decimal, decimal, decimal> ac)
            {
                ReportingService.PeakHourSalesContext ad = new ReportingService.PeakHourSalesContext();
                ad.SalesRecord = ac;
                return new PeakHourDto
                {
                    Hour = ad.SalesRecord.Hour,
                    TotalSales = ad.SalesRecord.TotalSales,
                    CashSales = ad.SalesRecord.CashSales,
                    DebtSales = ad.SalesRecord.DebtSales,
                    ReturnSales = Enumerable.FirstOrDefault(this.ReturnAmounts, new Func<HourAmount<int, decimal>, bool>(ad.MatchesPeakHour))?.Amount ?? decimal.Zero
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
            internal SoldProductDto GetOrCreateProductSales(int ac)
            {
                if (this.ProductSales.TryGetValue(ac, out SoldProductDto result))
                {
                    return result;
                }

                SoldProductDto af = new SoldProductDto
                {
                    ProductId = ac,
                    Name = ((!string.IsNullOrEmpty(this.ProductLookup[ac].Name)) ? this.ProductLookup[ac].Name : this.Service.stringLocalizer.Get(Localization.Messages.my())),
                    CategoryName = ((!string.IsNullOrEmpty(this.ProductLookup[ac].CategoryName)) ? this.ProductLookup[ac].CategoryName : this.Service.stringLocalizer.Get(Localization.Messages.EX())),
                    BaseUnitName = this.ProductLookup[ac].BaseUnitName
                };

                this.ProductSales[ac] = af;
                return af;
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
            internal bool MatchesUnit(SoldUnitDto ac)
            {
                return ac.UnitName == this.UnitName && ac.ConversionFactor == this.ConversionFactor;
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
            internal decimal SumProfitEffects(IGrouping<int, InvoiceReturnRow<int, DateTime, decimal, decimal?>> ac)
            {
                return Enumerable.Sum(ac, ProfitEffectSelector ?? (ProfitEffectSelector = ((InvoiceReturnRow<int, DateTime, decimal, decimal?> ac) => GetProfitEffect(ac))));
            }

            /// <summary>
            /// Same cutoff rule as ReportParameters.BuildReturnEntry, with the test written the
            /// other way round. With no cutoff, or for a return on or after it, the stored effect
            /// is used, falling back to minus the amount; earlier returns always use minus the
            /// amount. A return of 25 with a stored effect of -8 contributes -8 after the cutoff
            /// and -25 before it. After the cutoff it also contributes -25 when no effect is
            /// stored.
            /// </summary>
            internal decimal GetProfitEffect(InvoiceReturnRow<int, DateTime, decimal, decimal?> ac)
            {
                if (!(CutoffDate != null) || ac.ReturnDate >= CutoffDate!.Value)
                {
                    decimal? ad = ac.ProfitEffect;
                    return (ad != null) ? (ad!).GetValueOrDefault() : (-ac.Amount);
                }

                return -ac.Amount;
            }
        }
    }
}
