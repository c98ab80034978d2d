/*
 * Reads invoices through a fresh context from the injected factory on each call, so no context is
 * shared between calls. Listing filters by date range and soft deletion. Fetching by id loads the
 * same related data with tracking on. Numbering counts the invoices dated today.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class InvoiceService(IDbContextFactory<JalneVikDbContext> contextFactory) : IInvoiceService
{
    public async Task<List<Invoice>> GetAllAsync(DateTime startDate, DateTime endDate)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        var list = await context.Invoices
            .AsNoTracking()
            .Include(i => i.Charges)
            .Include(i => i.Items)
                .ThenInclude(it => it.Product)
                .ThenInclude(p => p!.Units)
            .Include(i => i.Customer)
            .Where(i => i.Date >= startDate && i.Date <= endDate && !i.IsDeleted)
            .OrderByDescending(i => i.Date)
            .ToListAsync();

        // Sort items so that deleted ones come last
        foreach (var inv in list)
        {
            if (inv.Items is not null) 
            {
                // Ordering by a bool puts false before true, so live items precede deleted ones,
                // and the stable sort keeps their loaded order within each group.
                inv.Items = inv.Items.OrderBy(i => i.IsDeleted).ToList();
            }
        }

        return list;
    }

    public async Task<Invoice?> GetByIdAsync(int id)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        // Unlike GetAllAsync, this query tracks entities and does not exclude invoices marked
        // deleted.
        return await context.Invoices
            .Include(i => i.Customer)
            .Include(i => i.Items)!.ThenInclude(it => it.Product)!.ThenInclude(p => p!.Units)!
            .Include(i => i.Charges)
            .FirstOrDefaultAsync(i => i.Id == id);
    }

    public async Task<string> GetNextInvoiceNumberAsync()
    {
        using var context = await contextFactory.CreateDbContextAsync();
        
        var today = DateTime.UtcNow.Date;
        var datePrefix = today.ToString("jM");
        
        // The count includes deleted invoices within today's UTC day.
        var todayCount = await context.Invoices
            .CountAsync(i => i.Date >= today && i.Date < today.AddDays(1));
        
        // D2 pads to two digits: with three invoices today, the suffix is -04, and past 99 it
        // grows to three digits.
        return $"{datePrefix}-{todayCount + 1:D2}";
    }
}
