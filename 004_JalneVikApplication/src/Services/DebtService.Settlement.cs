using Microsoft.EntityFrameworkCore;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class DebtService
    {
        /// <summary>
        /// Of each payment of the customer, what its allocations settled: the invoice numbers, and
        /// the manual debts by their reason, in the order they were settled.
        /// </summary>
        async Task<Dictionary<int, string>> LoadSettlementNotesAsync(JalneVikDbContext context, int customerId)
        {
            var rows = await context.PaymentAllocations
                .AsNoTracking()
                .Where(a => a.CustomerId == customerId && a.DebtPaymentId != null)
                .OrderBy(a => a.Id)
                .Select(a => new
                {
                    PaymentId = a.DebtPaymentId!.Value,
                    Invoice = context.Invoices.Where(i => i.Id == a.InvoiceId).Select(i => i.InvoiceNumber).FirstOrDefault(),
                    Debt = context.DebtAdjustments.Where(d => d.Id == a.DebtAdjustmentId).Select(d => d.Reason).FirstOrDefault()
                })
                .ToListAsync();

            return rows
                .GroupBy(r => r.PaymentId)
                .ToDictionary(g => g.Key, g => string.Join(", ", g.Select(r => r.Invoice ?? r.Debt).Where(t => !string.IsNullOrEmpty(t)).Distinct()));
        }
    }
}
