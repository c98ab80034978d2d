/*
 * Builds the customer accounts report in one pass over a fresh database context. Issued,
 * non-deleted invoices in the period give sales and profit, and their owed profit shares turn
 * profit made into profit collected. Positive debt payments in the period give collections.
 * Outstanding debt is spread over four age bands no matter which period it falls in. Stored
 * customer balances give the totals, the credit held and the top debtors.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService(IDbContextFactory<JalneVikDbContext> contextFactory, JalneVik.Core.Interfaces.IStringLocalizer stringLocalizer, IAuthService authService) : IReportingService
{
    public async Task<CustomerAccountsReportDto> GetCustomerAccountsAsync(DateTime from, DateTime to)
    {
        var (start, end) = ReportDays.Range(from, to);

        // The method owns this context and disposes it on return. Every query is materialised with
        // ToListAsync before that.
        using var db = await contextFactory.CreateDbContextAsync();

        var report = new CustomerAccountsReportDto();
        decimal owedTotal = 0;

        // المبيعات والربح من الفواتير مباشرة
        var invoices = await ProjectInvoiceRowsAsync(db, db.Invoices
            .Where(i => i.Date >= start && i.Date <= end && i.Status == InvoiceStatus.Issued && !i.IsDeleted));

        foreach (var i in invoices)
        {
            if (i.PaymentType == PaymentType.OnAccount)
            {
                report.SalesOnAccount += i.Total;
                report.InvoicesOnAccount++;
            }
            report.Sales += i.Total;
            report.ProfitMade += i.Profit;
            owedTotal += i.Total > 0 && i.Owed > 0 ? i.Profit * i.Owed / i.Total : 0;
        }

        report.ProfitMade = Math.Round(report.ProfitMade, 2, MidpointRounding.AwayFromZero);
        // Owed profit is rounded on its own before it is subtracted. For example, a profit of 30.00
        // and an owed profit of 12.345 give 30.00 − 12.35 = 17.65.
        report.ProfitCollected = report.ProfitMade - Math.Round(owedTotal, 2, MidpointRounding.AwayFromZero);

        // المقبوضات من سندات التحصيل
        var collectionsAmounts = await db.DebtPayments.AsNoTracking()
            .Where(p => p.PaymentDate >= start && p.PaymentDate <= end && !p.IsVoided)
            .Select(p => p.Amount)
            .ToListAsync();

        // Zero and negative amounts are left out of both the sum and the count.
        report.Collections = collectionsAmounts.Where(a => a > 0).Sum();
        report.CollectionsCount = collectionsAmounts.Count(a => a > 0);

        // أعمار الديون
        var now = DateTime.UtcNow;

        // This query is not limited to the period, so any unpaid, non-draft on-account invoice
        // with a customer counts toward ageing.
        var debtInvoices = await db.Invoices.AsNoTracking()
            .Where(i => i.CustomerId != null && i.PaymentType == PaymentType.OnAccount && !i.IsDeleted &&
                        i.Status != InvoiceStatus.Suspended && !i.IsPaid)
            .Select(i => new { CustomerId = i.CustomerId!.Value, i.Date, i.Total, i.ReturnedAmount, i.PaidAmount })
            .ToListAsync();

        var invoiceDebts = debtInvoices
            .Select(i => (i.CustomerId, i.Date, Owed: i.Total - i.ReturnedAmount - i.PaidAmount));

        var manualDebts = await db.DebtAdjustments.AsNoTracking()
            .Where(a => !a.IsVoided)
            .Select(a => new { a.CustomerId, a.Date, a.Amount, a.PaidAmount })
            .ToListAsync();

        var adjustmentDebts = manualDebts
            .Where(a => a.Amount > 0)
            .Select(a => (a.CustomerId, a.Date, Owed: a.Amount - a.PaidAmount));

        var customerDebts = invoiceDebts
            .Concat(adjustmentDebts)
            .Where(x => x.Owed > 0)
            .ToList();

        // Days are truncated, so 2.9 days gives 2.
        int DaysOverdue(DateTime date) => (int)(now - date).TotalDays;

        // Only bucket indexes 0 to 3 are summed, so a debt that GetAgeBucket puts outside that
        // range is counted in no band.
        report.Ageing = Enumerable.Range(0, 4)
            .Select(bucket => new DebtAgeBucketDto
            {
                Bucket = bucket,
                Amount = customerDebts
                    .Where(d => GetAgeBucket(DaysOverdue(d.Date)) == bucket)
                    .Sum(d => d.Owed)
            })
            .ToList();

        var customers = await db.Customers.AsNoTracking()
            .Select(c => new
            {
                c.Id,
                c.Name,
                c.Phone,
                c.TotalDebt
            })
            .ToListAsync();

        var withBalance = customers
            .Where(c => c.TotalDebt != 0)
            .ToList();

        var debtors = withBalance
            .Where(c => c.TotalDebt > 0)
            .ToList();

        report.OwedTotal = debtors.Sum(d => d.TotalDebt);
        report.DebtorsCount = debtors.Count;

        // Negative balances are money held for customers. Negating their sum makes it positive, so
        // −50 and −20 give 70.
        report.CreditTotal = -withBalance
            .Where(c => c.TotalDebt < 0)
            .Sum(c => c.TotalDebt);

        // Each debtor's open documents and the oldest of them, as BuildTopDebtor reads them.
        var aging = new ReportContext
        {
            AsOfDate = now,
            OldestOpenByCustomer = customerDebts.GroupBy(d => d.CustomerId).ToDictionary(g => g.Key, g => (g.Count(), g.Min(d => d.Date))),
        };
        report.TopDebtors = debtors
            .OrderByDescending(c => c.TotalDebt)
            .ThenBy(c => c.Name)
            .Take(20)
            .Select(c => aging.BuildTopDebtor(new DebtorRow(c.Id, c.Name, c.Phone, c.TotalDebt)))
            .ToList();

        return report;
    }
}
