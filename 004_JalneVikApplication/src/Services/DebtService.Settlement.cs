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
        Task<Dictionary<int, string>> LoadSettlementNotesAsync(JalneVikDbContext context, int customerId)
            => SettledByPaymentAsync(context.PaymentAllocations
                .AsNoTracking()
                .Where(a => a.CustomerId == customerId && a.DebtPaymentId != null)
                .OrderBy(a => a.Id)
                .Select(a => new SettledRow(a.DebtPaymentId!.Value,
                    context.Invoices.Where(i => i.Id == a.InvoiceId).Select(i => i.InvoiceNumber).FirstOrDefault()
                    ?? context.DebtAdjustments.Where(d => d.Id == a.DebtAdjustmentId).Select(d => d.Reason).FirstOrDefault())));

        /// <summary>One allocation of a customer's or a supplier's payment: what it settled.</summary>
        internal sealed record SettledRow(int PaymentId, string? Settled);

        /// <summary>The settled references of each payment, joined in the order given, each once.</summary>
        internal static async Task<Dictionary<int, string>> SettledByPaymentAsync(IQueryable<SettledRow> rows)
            => (await rows.ToListAsync())
                .GroupBy(r => r.PaymentId)
                .ToDictionary(g => g.Key, g => string.Join(", ", g.Select(r => r.Settled).Where(t => !string.IsNullOrEmpty(t)).Distinct()));
    }
}
