/*
 * Small nested helpers for the reporting queries hold state and per-row projections.
 * ProfitCalculator turns an invoice row into an account line that carries the uncollected part of
 * its profit. VariantSalesBuilder keeps one sales line per product, size and color. ReportContext
 * and BucketMatcher group open invoices by age and build top-debtor entries.
 * CreditProfitCalculator and LedgerRowScope place return and payment effects on dates. Most
 * classes are plain field holders, and their dictionaries, lists and Rule are read without null
 * checks, so the fields must be filled before any method runs.
 */
using System.Linq.Expressions;
using Localization;
using JalneVik.Application.DTOs;
using static JalneVik.Application.Helpers.CreditProfit;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    private sealed partial class ProfitCalculator
    {
        internal CustomerAccount BuildProfitLine(InvoiceProfitRow row)
        {
            // Other income is keyed by invoice id, and an invoice with no entry adds 0 through
            // GetValueOrDefault.
            var profit = row.Profit + OtherIncomeByInvoice.GetValueOrDefault(row.Id);
            // Non-credit invoices count as fully collected, so their uncollected profit is always
            // 0.
            var collectedShare = 1m;
            if (row.PaymentType == PaymentType.Credit)
            {
                // Returns are subtracted from the total, and the result is floored at 0 so that
                // over-returns cannot make it negative.
                var netTotal = Math.Max(0m, row.Total - row.ReturnedAmount);
                // Example: Total 100, ReturnedAmount 20 and PaidAmount 40 give a net of 80 and a
                // share of 0.5, so a profit of 30 leaves 15 uncollected. A net of 0 is treated as
                // fully collected, which avoids dividing by zero, and overpayment is clamped to 1.
                collectedShare = netTotal <= 0m ? 1m : Math.Clamp(row.PaidAmount / netTotal, 0m, 1m);
            }
            return new CustomerAccount(row.Id, row.PaymentType, row.Total, profit, profit * (1m - collectedShare));
        }
    }

    private sealed class PeriodFilter
    {
        public int CategoryId2;
        public int BrandId2;
        public DateTime StartDate;
        public DateTime EndDate;
        public int? CustomerId;
    }

    private sealed class DateSpan
    {
        public int Key;
        public DateTime FromDate;
        public DateTime ToDate;
    }

    private sealed class FilterProductClosure
    {
        public int FromId;
        public int ToId;
    }

    private sealed class InvoiceState
    {
        public List<int> CategoryIds;
        public List<int> BrandIds;
        public Dictionary<int, string> CategoryNames;
        public Dictionary<int, ProductInfo> ProductsById;
        public Func<int, bool> ExistenceFilter;

        internal ProductInfo CreateProduct(string name, int? categoryId, int? brandId, string unit)
        {
            // A category name is attached only when the id is found in CategoryNames. Otherwise
            // both category fields are null, even if categoryId has a value. A null unit becomes
            // an empty string.
            if (categoryId.HasValue && CategoryNames.TryGetValue(categoryId.Value, out var categoryName))
                return new ProductInfo(name, categoryId.Value, categoryName, brandId, unit ?? string.Empty);
            return new ProductInfo(name, null, null, brandId, unit ?? string.Empty);
        }

        internal ProductInfo CreateProduct(CategoryRecord record)
        {
            return CreateProduct(record.Name, record.CategoryId, record.BrandId, record.BaseUnitName);
        }

        internal bool IsMissingProduct(int productId)
        {
            return !ProductsById.ContainsKey(productId);
        }
    }

    private sealed class InvoiceSorter
    {
        public DateTime FromDate;
        public DateTime ToDate;
        public SalesListQuery Query;
        public string SearchText;
        public DateTime PreviousFrom;
        public DateTime PreviousTo;
        public IOrderedQueryable<Invoice> OrderedInvoices;
        public IQueryable<Invoice> Invoices;
        public string SortLabel;

        internal IOrderedQueryable<Invoice> OrderInvoices<TKey>(Expression<Func<Invoice, TKey>> key, bool descending)
        {
            // When an ordering already exists, the key is added as a secondary sort through
            // ThenBy. The result is not stored here, so a later key only chains if OrderedInvoices
            // is updated with it.
            if (OrderedInvoices != null)
                return descending ? OrderedInvoices.ThenByDescending(key) : OrderedInvoices.ThenBy(key);
            return descending ? Invoices.OrderByDescending(key) : Invoices.OrderBy(key);
        }
    }

    private sealed class InvoiceSortState
    {
        public bool Descending;
        public InvoiceSorter Sorter;
    }

    private sealed class InvoiceStatusFilter
    {
        public InvoiceStatus Status;
    }

    private sealed class VariantSalesBuilder
    {
        public DateTime FromDate;
        public DateTime ToDate;
        public Dictionary<int, ProductInfo> ProductsById;
        /// <summary>
        /// The key is product id, size name and color name, with null sizes and colors already
        /// turned into empty strings.
        /// </summary>
        public Dictionary<(int, string, string), VariantSalesLineDto> LinesByKey;
        public ReportingService Service;
        public Dictionary<int, string> BrandNames;

        internal VariantSalesLineDto GetLine(int productId, string sizeName, string colorName, string colorHex)
        {
            // The ProductsById indexer throws KeyNotFoundException for an unknown product id.
            var productName = ProductsById[productId].Name;
            var categoryName = ProductsById[productId].CategoryName;
            var brandId = ProductsById[productId].BrandId;
            // The hex color is not part of the key, so the first hex seen for a product, size and
            // color is kept for every later row.
            var key = (productId, sizeName ?? string.Empty, colorName ?? string.Empty);
            if (!LinesByKey.TryGetValue(key, out var line))
            {
                line = new VariantSalesLineDto
                {
                    ProductId = productId,
                    ProductName = string.IsNullOrEmpty(productName) ? Service.stringLocalizer.Get(Messages.UnnamedProduct()) : productName,
                    CategoryName = string.IsNullOrEmpty(categoryName) ? Service.stringLocalizer.Get(Messages.Uncategorized()) : categoryName,
                    BrandName = brandId.HasValue && BrandNames.TryGetValue(brandId.Value, out var brandName) ? brandName : string.Empty,
                    SizeName = sizeName ?? string.Empty,
                    ColorName = colorName ?? string.Empty,
                    ColorHex = colorHex ?? string.Empty
                };
                LinesByKey[key] = line;
            }
            return line;
        }
    }

    private sealed class CustomerFilterContext
    {
        public int CustomerId;
    }

    private sealed class ReportContext
    {
        public DateTime PeriodStart;
        public DateTime PeriodEnd;
        public DateTime AsOfDate;
        /// <summary>
        /// Item2 is the date used to measure age and Item3 is the amount summed per bucket.
        /// </summary>
        public List<(int, DateTime, decimal)> OpenInvoices;
        /// <summary>
        /// Item1 is the open document count and Item2 the oldest open date, as BuildTopDebtor reads
        /// them.
        /// </summary>
        public Dictionary<int, (int, DateTime)> OldestOpenByCustomer;

        internal int DaysOverdue(DateTime date)
        {
            // Days are truncated toward zero, and dates after AsOfDate give 0. For example, a gap
            // of 2.9 days gives 2.
            return Math.Max(0, (int)(AsOfDate - date).TotalDays);
        }

        internal DebtAgeBucketDto BuildAgeBucket(int bucket)
        {
            // Amount and Documents use the same predicate, so a bucket's sum and count always
            // cover the same invoices.
            var matcher = new BucketMatcher { Aging = this, Bucket = bucket };
            return new DebtAgeBucketDto
            {
                Bucket = matcher.Bucket,
                Amount = OpenInvoices.Where(matcher.MatchesBucket).Sum(d => d.Item3),
                Documents = OpenInvoices.Count(matcher.CountsInBucket)
            };
        }

        internal TopDebtorDto BuildTopDebtor(DebtorRow row)
        {
            // A debtor with no open invoice gets 0 documents, no oldest date and 0 days.
            var hasOpen = OldestOpenByCustomer.TryGetValue(row.Id, out var open);
            return new TopDebtorDto
            {
                CustomerId = row.Id,
                Name = row.Name,
                Phone = row.Phone,
                Balance = row.TotalDebt,
                OpenDocuments = hasOpen ? open.Item1 : 0,
                OldestOpen = hasOpen ? open.Item2 : null,
                OldestDays = hasOpen ? DaysOverdue(open.Item2) : 0
            };
        }
    }

    private sealed class BucketMatcher
    {
        public int Bucket;
        public ReportContext Aging;

        internal bool MatchesBucket((int, DateTime, decimal) d)
        {
            return GetAgeBucket(Aging.DaysOverdue(d.Item2)) == Bucket;
        }

        internal bool CountsInBucket((int, DateTime, decimal) d)
        {
            return GetAgeBucket(Aging.DaysOverdue(d.Item2)) == Bucket;
        }
    }

    private sealed class CreditProfitCalculator
    {
        public DateTime PeriodEnd;
        public DateTime PeriodStart;
        public JalneVikDbContext Db;
        public Rule Rule;
        public List<int> InvoiceIds;
        public DateTime? CutoffDate;
        public Func<ProfitEntry, bool> Filter;

        internal bool IsCollected(CreditSourceRow row)
        {
            return Rule.CollectedFor(row.Date);
        }

        internal ProfitEntry ToProfitEntry(InvoiceReturnRow row)
        {
            // Example: for an amount of 50 with a ProfitEffect of -12, a return dated before
            // CutoffDate gives -50 and one on or after it gives -12. With no cutoff, ProfitEffect
            // is used, and a null ProfitEffect falls back to -Amount.
            var effect = CutoffDate.HasValue && !(row.ReturnDate >= CutoffDate.Value)
                ? -row.Amount
                : row.ProfitEffect ?? -row.Amount;
            return new ProfitEntry(row.InvoiceId, row.ReturnDate, effect);
        }

        internal bool IsInPeriod(DateTime date)
        {
            // Both ends of the period are inclusive.
            return date >= PeriodStart && date <= PeriodEnd;
        }

        internal bool IsInPeriod(ProfitEntry entry)
        {
            return IsInPeriod(entry.ReturnDate);
        }
    }

    private sealed class LedgerRowScope
    {
        public CreditSourceRow Snapshot;
        public Func<InvoiceDateRow, CreditShare> Projection;

        internal CreditShare ToSettlementEntry(InvoiceDateRow row)
        {
            // The date is taken from the payment date, then the credit date, then the snapshot's
            // date.
            var when = row.PaymentDate ?? row.CreditDate ?? Snapshot.Date;
            return new CreditShare(row.Id, row.Amount, LaterDate(when, Snapshot.Date));
        }
    }
}
