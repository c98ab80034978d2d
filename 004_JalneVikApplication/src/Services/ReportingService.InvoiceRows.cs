/*
 * Turns a filtered invoice query into CustomerAccount rows, joining two database reads in memory
 * by invoice id. The first read computes each invoice's profit as Total minus ExtraChargeAmount
 * plus ExtraChargeProfit minus item cost. The second read loads returns for the same invoices.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    private static async Task<List<CustomerAccount>> ProjectInvoiceRowsAsync(
        JalneVikDbContext db, IQueryable<Invoice> filteredInvoices)
    {
        var rows = await filteredInvoices
            .AsNoTracking()
            .Select(i => new
            {
                i.Id,
                i.PaymentType,
                i.Total,
                i.ReturnedAmount,
                i.PaidAmount,
                Profit = i.Total - i.ExtraChargeAmount + i.ExtraChargeProfit - i.Items.Sum(li => li.CostPrice * li.Quantity)
            })
            .ToListAsync();

        // When this date is null, every return counts its ProfitEffect. Otherwise a return dated
        // before it counts its whole amount (the rule of ProfitCalculator.GetProfitEffect).
        var latestInvoiceDate = await GetLatestInvoiceDateAsync(db);

        // This stays an unexecuted query, so the Contains below runs as a subquery in the same
        // SQL.
        var invoiceIds = filteredInvoices.Select(i => i.Id);

        // Aggregate return dates and amounts with profit effects
        var returns = await db.InvoiceReturns
            .AsNoTracking()
            .Where(r => invoiceIds.Contains(r.InvoiceId) && !r.IsVoided)
            .Select(r => new { r.InvoiceId, r.ReturnDate, r.Amount, r.ProfitEffect })
            .ToListAsync();

        // Create aggregated return profit effect per invoice
        var profitEffectByInvoice = returns
            .GroupBy(r => r.InvoiceId)
            .ToDictionary(
                g => g.Key,
                g => g.Sum(r => latestInvoiceDate == null || r.ReturnDate >= latestInvoiceDate.Value
                    ? r.ProfitEffect
                    : -r.Amount));

        return rows
            .Select(p =>
            {
                // An invoice without returns gets zero. For example, profit 40 with effects -5 and
                // -3 gives 32.
                var profitReversal = profitEffectByInvoice.TryGetValue(p.Id, out var pe) ? pe : 0m;

                // The net total subtracts ReturnedAmount, so a total of 100 with 20 returned gives
                // 80.
                return new CustomerAccount(
                    p.Id,
                    p.PaymentType,
                    p.Total - p.ReturnedAmount,
                    p.Profit + profitReversal,
                    p.Total - p.ReturnedAmount - p.PaidAmount
                );
            })
            .ToList();
    }
}
