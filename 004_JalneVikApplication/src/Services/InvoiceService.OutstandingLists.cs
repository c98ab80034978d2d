/*
 * Reads three invoice lists, each through a fresh database context from the factory that is
 * disposed when the method returns. Suspended invoices come with their user, newest first. Today's
 * list holds completed, undeleted invoices dated within the current UTC day, loaded untracked with
 * charges, items, products, units and customer. Outstanding invoices are a customer's unpaid
 * on-account invoices, oldest first.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    public async Task<List<SuspendedInvoice>> GetSuspendedInvoicesAsync()
    {
        using var context = await _contextFactory.CreateDbContextAsync();

        return await context.SuspendedInvoices
            .Include(s => s.User)
            .OrderByDescending(s => s.SuspendedAt)
            .ToListAsync();
    }

    public async Task<List<Invoice>> GetTodayInvoicesAsync()
    {
        var today = DateTime.UtcNow.Date;
        // The half-open range up to tomorrow's midnight keeps an invoice dated exactly at that
        // midnight out of today's list.
        var tomorrow = today.AddDays(1);

        using var context = await _contextFactory.CreateDbContextAsync();

        var invoices = await context.Invoices
            .AsNoTracking()
            .Include(i => i.Charges)
            .Include(i => i.Items!)
                .ThenInclude(it => it.Product!)
                .ThenInclude(p => p.Units!)
            .Include(i => i.Customer)
            .Where(i => i.Date >= today
                        && i.Date < tomorrow
                        && i.Status == SaleStatus.Completed
                        && !i.IsDeleted)
            .OrderByDescending(i => i.Date)
            .ToListAsync();

        foreach (var invoice in invoices)
        {
            if (invoice.Items != null)
            {
                // Ordering by a bool puts false first, so items with a loaded product come before
                // those without; OrderBy is stable, so each group keeps its existing order.
                invoice.Items = invoice.Items
                    .OrderBy(it => it.Product == null)
                    .ToList();
            }
        }

        return invoices;
    }

    public async Task<IEnumerable<Invoice>> GetOutstandingInvoicesAsync(int customerId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();

        return await CustomerLedger.OnAccount(context.Invoices.AsNoTracking(), customerId)
            .Where(i => !i.IsPaid)
            .OrderBy(i => i.Date)
            .ThenBy(i => i.Id)
            .ToListAsync();
    }
}
