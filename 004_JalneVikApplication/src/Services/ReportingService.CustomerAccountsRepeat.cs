/*
 * Builds a customer-accounts report for a date range, all from one database context. It covers
 * sales and profit from active invoices, positive debt-payment inflows, the age of open debts, and
 * customer balances. Open debts combine unpaid pay-later invoices with the unpaid remainder of
 * non-voided adjustments; they feed both the ageing buckets and the per-customer counts in the
 * top-debtors list. Balances and debtor totals come from each customer's TotalDebt, not from the
 * open-debt rows.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    public async Task<CustomerAccountsReportDto> GetCustomerAccountsAsync(DateTime? from, DateTime? to)
    {
        // Both range queries below compare against these bounds inclusively on each end.
        var (since, until) = ReportDays.Range(from, to);

        using var db = await _factory.CreateDbContextAsync();
        var dto = new CustomerAccountsReportDto();
        decimal owedInRange = 0m;

        // ---- Sales (active invoices in range, not deleted) -----------------
        var salesRows = await LoadSalesRowsAsync(db, db.Invoices
            .Where(i => i.Date >= since && i.Date <= until && i.Status == InvoiceStatus.Active && !i.IsDeleted));

        foreach (var s in salesRows)
        {
            // Every sale counts toward Sales and profit; only pay-later sales also add to the
            // on-account figures.
            if (s.PaymentType == PaymentType.PayLater)
            {
                dto.SalesOnAccount += s.Total;
                dto.InvoicesOnAccount++;
            }
            dto.Sales += s.Total;
            dto.ProfitMade += s.Profit;
            owedInRange += s.Owed;
        }

        dto.ProfitMade = Math.Round(dto.ProfitMade, 2, MidpointRounding.AwayFromZero);
        // Profit and the amount still owed are rounded separately before subtracting: profit
        // 120.456 becomes 120.46, owed 30.004 becomes 30.00, so ProfitCollected is 90.46.
        dto.ProfitCollected = dto.ProfitMade - Math.Round(owedInRange, 2, MidpointRounding.AwayFromZero);

        // ---- Collections (payment inflow entries) ------------------------
        var collections = await db.DebtPayments.AsNoTracking()
            .Where(p => p.PaymentDate >= since && p.PaymentDate <= until && !p.IsVoided)
            .Select(p => p.Amount).ToListAsync();
        // Only positive amounts count, so zero or negative entries are left out of both the sum
        // and the count.
        dto.Collections = collections.Where(a => a > 0).Sum();
        dto.CollectionsCount = collections.Count(a => a > 0);

        var now = DateTime.UtcNow;

        // ---- Open debts (unpaid on-account invoices plus open adjustments) ------
        var openInvoices = await db.Invoices.AsNoTracking()
            .Where(i => i.CustomerId != null && i.PaymentType == PaymentType.PayLater && !i.IsDeleted
                        && i.Status != InvoiceStatus.Cancelled && !i.IsPaid)
            .Select(i => new { CustomerId = i.CustomerId!.Value, i.Date, i.Total, i.ReturnedAmount, i.PaidAmount })
            .ToListAsync();
        var invoiceDebts = openInvoices
            .Select(i => (i.CustomerId, i.Date, Amount: InvoiceNumbers.InvoiceOwed(i.Total, i.ReturnedAmount, i.PaidAmount)));

        var adjustments = await db.DebtAdjustments.AsNoTracking()
            .Where(a => !a.IsVoided)
            .Select(a => new { a.CustomerId, a.Date, a.Amount, a.PaidAmount })
            .ToListAsync();
        var adjustmentDebts = adjustments
            .Where(a => a.Amount - a.PaidAmount > 0)
            .Select(a => (a.CustomerId, a.Date, Amount: a.Amount - a.PaidAmount));

        // Invoice remainders of zero or less are dropped here; adjustments were already filtered
        // to a positive remainder.
        var openDebts = invoiceDebts.Concat(adjustmentDebts)
            .Where(d => d.Amount > 0)
            .ToList();

        // Age is measured against UTC now in whole 30-day blocks, capped at 3. A debt 75 days old
        // gives 75/30 = 2, which is bucket 2; a debt 200 days old gives 6, which is capped to 3.
        dto.Ageing = Enumerable.Range(0, 4)
            .Select(b => new DebtAgeBucketDto
            {
                Label = JalneVik.Core.Calculations.AgeingBuckets.BucketLabel(b, TimeHelper.GetBusinessDateString()),
                Amount = openDebts.Where(d => Math.Min((now - d.Date).Days / 30, 3) == b).Sum(d => d.Amount)
            })
            .ToList();

        // ---- Customer debt positions -------------------------------------
        var customers = (await db.Customers.AsNoTracking()
                .Select(c => new { c.Id, c.Name, c.Phone, c.TotalDebt })
                .ToListAsync())
            .Where(c => c.TotalDebt != 0)
            .ToList();
        var debtors = customers.Where(c => c.TotalDebt > 0).ToList();

        dto.OwedTotal = debtors.Sum(c => c.TotalDebt);
        dto.DebtorsCount = debtors.Count;
        // Credit balances are negated so the total is positive: balances of -50 and -20 give 70.
        dto.CreditTotal = -customers.Where(c => c.TotalDebt < 0).Sum(c => c.TotalDebt);

        var debtStats = openDebts
            .GroupBy(d => d.CustomerId)
            .ToDictionary(g => g.Key, g => (Count: g.Count(), Oldest: g.Min(d => d.Date)));

        // Takes the 20 largest balances, with ties ordered by name.
        dto.TopDebtors = debtors
            .OrderByDescending(c => c.TotalDebt)
            .ThenBy(c => c.Name)
            .Take(20)
            .Select(c =>
            {
                // A debtor with no open-debt rows gets the default tuple, so OpenDebts is 0 and
                // OldestDebtDate is the default DateTime.
                var stats = debtStats.GetValueOrDefault(c.Id);
                return new TopDebtorDto
                {
                    CustomerId = c.Id,
                    CustomerName = string.IsNullOrWhiteSpace(c.Phone) ? c.Name : $"{c.Name} ({c.Phone})",
                    Amount = c.TotalDebt,
                    OpenDebts = stats.Count,
                    OldestDebtDate = stats.Oldest,
                };
            })
            .ToList();

        return dto;
    }
}
