/*
 * Reads invoices for display, and each method opens and disposes its own context from the factory.
 * Today's finalised, undeleted invoices are loaded with charges, items, products, units and
 * customer, newest first. Unpaid on-account invoices for a customer are listed oldest first, and
 * suspended invoices are listed with their user, most recently suspended first.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    public async Task<List<Invoice>> GetTodayInvoicesAsync()
    {
        // The day runs from UTC midnight to the next UTC midnight, exclusive, so at 23:30 UTC only
        // that date's invoices match.
        var startDate = DateTime.UtcNow.Date;
        var endExclusive = startDate.AddDays(1);
        using var context = await contextFactory.CreateDbContextAsync();
        var query = context.Invoices
            .AsNoTracking()
            .Include(i => i.Charges)
            .Include(i => i.Items)
                .ThenInclude(item => item.Product)
                .ThenInclude(p => p.Units)
            .Include(i => i.Customer)
            .Where(i => i.Date >= startDate
                     && i.Date < endExclusive
                     && i.Status == InvoiceStatus.Finalised
                     && !i.IsDeleted)
            .OrderByDescending(i => i.Date);

        var invoices = await query.ToListAsync();
        foreach (var inv in invoices)
        {
            if (inv.Items != null)
            {
                // Sorting on a bool puts false first, so bundle-child lines follow the other
                // lines, and the stable sort keeps each group's loaded order.
                inv.Items = inv.Items
                    .OrderBy(item => item.IsBundleChild)
                    .ToList();
            }
        }

        return invoices;
    }

    public async Task<IEnumerable<Invoice>> GetOnAccountAsync(int customerId)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        return await context.Invoices
            .AsNoTracking()
            .OnAccount(customerId)
            .Where(i => !i.IsPaid)
            .OrderBy(i => i.Date)
            .ThenBy(i => i.Id)
            .ToListAsync();
    }

    public async Task<List<SuspendedInvoice>> GetSuspendedInvoicesAsync()
    {
        using var context = await contextFactory.CreateDbContextAsync();
        return await context.SuspendedInvoices
            .Include(s => s.User)
            .OrderByDescending(s => s.SuspendedAt).ToListAsync();
    }
}
