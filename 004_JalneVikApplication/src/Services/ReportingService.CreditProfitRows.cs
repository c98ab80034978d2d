/*
 * Builds daily profit lines for credit invoices over a date range. It loads the profit rule and
 * selects credit invoices that have their own date, a return or a settlement inside the range. It
 * keeps those the calculator counts as collected, then loads their returns and payment allocations
 * in two batch queries grouped by invoice. Each invoice yields signed entries on its own date and
 * return dates, then either one entry on its settlement date or one per allocation. Only in-range
 * entries are returned, unsorted and not summed by day.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class ReportingService : IReportingService
    {
        private static async Task<List<DailyProfit>> GetPeriodRowsAsync(JalneVikDbContext db, DateTime startDate, DateTime endDate)
        {
            // The query lambdas below read the calculator's period, context and rule, so these
            // must be set before any query runs.
            var calculator = new CreditProfitCalculator();
            calculator.PeriodEnd = endDate;
            calculator.PeriodStart = startDate;
            calculator.Db = db;
            calculator.Rule = await LoadCreditProfitRuleAsync(calculator.Db);
            // If the rule reports nothing collected, no invoice can produce a line, so every query
            // is skipped.
            if (!calculator.Rule.AnyCollected)
                return new List<DailyProfit>();

            // An invoice dated up to the period end qualifies if it was issued in the period or
            // has a return or a debt-payment or credit-adjustment allocation dated in it. The last
            // value is gross profit: total less extra charge, plus that charge's profit, less item
            // cost times quantity.
            var candidates = await calculator.Db.Invoices
                .AsNoTracking()
                .Where(i => i.PaymentType == PaymentType.Credit && i.Status == InvoiceStatus.Completed && !i.IsDeleted && i.Date <= calculator.PeriodEnd)
                .Where(i => i.Date >= calculator.PeriodStart
                    || calculator.Db.InvoiceReturns.Any(r => r.InvoiceId == i.Id && r.ReturnDate >= calculator.PeriodStart && r.ReturnDate <= calculator.PeriodEnd)
                    || calculator.Db.PaymentAllocations.Any(p => p.InvoiceId == i.Id
                        && (calculator.Db.DebtPayments.Any(d => d.Id == p.DebtPaymentId && d.PaymentDate >= calculator.PeriodStart && d.PaymentDate <= calculator.PeriodEnd)
                            || calculator.Db.DebtAdjustments.Any(a => a.Id == p.CreditAdjustmentId && a.Date >= calculator.PeriodStart && a.Date <= calculator.PeriodEnd))))
                .Select(i => new CreditSourceRow(
                    i.Id,
                    i.Date,
                    i.Total,
                    i.ReturnedAmount,
                    i.Total - i.ExtraChargeAmount + i.ExtraChargeProfit - i.Items.Sum(it => it.CostPrice * it.Quantity)))
                .ToListAsync();

            var invoices = candidates.Where(calculator.IsCollected).ToList();
            if (invoices.Count == 0)
                return new List<DailyProfit>();

            calculator.InvoiceIds = invoices.Select(r => r.Id).ToList();
            calculator.CutoffDate = await GetLatestInvoiceDateAsync(calculator.Db);

            var returnRows = await calculator.Db.InvoiceReturns
                .AsNoTracking()
                .Where(r => calculator.InvoiceIds.Contains(r.InvoiceId) && !r.IsVoided)
                .Select(r => new InvoiceReturnRow(r.InvoiceId, r.ReturnDate, r.Amount, r.ProfitEffect))
                .ToListAsync();
            // An invoice with no returns gets an empty group from the lookup, not a missing key.
            var returnsByInvoice = returnRows.Select(calculator.ToProfitEntry).ToLookup(r => r.InvoiceId);

            // Each allocation carries the date of its debt payment and of its credit adjustment,
            // and either is null when its link matches no row.
            var settlements = (await calculator.Db.PaymentAllocations
                .AsNoTracking()
                .Where(p => p.InvoiceId != null && calculator.InvoiceIds.Contains(p.InvoiceId.Value))
                .Select(p => new InvoiceDateRow(
                    p.InvoiceId!.Value,
                    p.Id,
                    p.Amount,
                    calculator.Db.DebtPayments.Where(d => d.Id == p.DebtPaymentId).Select(d => (DateTime?)d.PaymentDate).FirstOrDefault(),
                    calculator.Db.DebtAdjustments.Where(a => a.Id == p.CreditAdjustmentId).Select(a => (DateTime?)a.Date).FirstOrDefault()))
                .ToListAsync())
                .ToLookup(s => s.InvoiceId);

            var lines = new List<DailyProfit>();
            foreach (var invoice in invoices)
            {
                var scope = new LedgerRowScope();
                scope.Snapshot = invoice;
                var invoiceReturns = returnsByInvoice[scope.Snapshot.Id].ToList();

                if (calculator.IsInPeriod(scope.Snapshot.Date))
                    lines.Add(new DailyProfit(scope.Snapshot.Date, -scope.Snapshot.Gross));

                foreach (var ret in invoiceReturns.Where(calculator.IsInPeriod))
                    lines.Add(new DailyProfit(ret.ReturnDate, -ret.Effect));

                var expectedProfit = scope.Snapshot.Gross + invoiceReturns.Sum(r => r.Effect);
                // Rounding to cents makes a residue such as 0.004 count as fully settled.
                var netAmount = Math.Round(scope.Snapshot.Total - scope.Snapshot.ReturnedAmount, 2);

                if (netAmount <= 0)
                {
                    // A settled invoice books all its expected profit on its latest return date.
                    // That date is moved up to the invoice date if a return predates it.
                    var settledOn = invoiceReturns.Count > 0 ? invoiceReturns.Max(r => r.ReturnDate) : scope.Snapshot.Date;
                    if (settledOn < scope.Snapshot.Date)
                        settledOn = scope.Snapshot.Date;
                    if (calculator.IsInPeriod(settledOn))
                        lines.Add(new DailyProfit(settledOn, expectedProfit));
                }
                else
                {
                    decimal collected = 0;
                    decimal recognized = 0;
                    // Ordering by date, then by allocation id, fixes the running total for
                    // same-day allocations.
                    foreach (var share in settlements[scope.Snapshot.Id]
                        .Select(scope.ToSettlementEntry)
                        .OrderBy(s => s.When)
                        .ThenBy(s => s.Id))
                    {
                        collected += share.Amount;
                        // Only the change in the cumulative share is booked, so rounding never
                        // accumulates. With a proportional share, expected 100 on net 400 and
                        // payments of 100 then 300 give 25, then 75.
                        var recognizedSoFar = CreditProfit.ShareOf(collected, expectedProfit, netAmount);
                        var delta = recognizedSoFar - recognized;
                        recognized = recognizedSoFar;
                        // Out-of-period allocations still advance the running totals, so a later
                        // in-period entry counts only its own increase.
                        if (delta != 0 && calculator.IsInPeriod(share.When))
                            lines.Add(new DailyProfit(share.When, delta));
                    }
                }
            }

            return lines;
        }
    }
}
