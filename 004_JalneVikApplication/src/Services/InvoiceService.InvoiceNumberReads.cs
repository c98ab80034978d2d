/*
 * Reads invoices and builds the day's next invoice number, each method opening and disposing its
 * own database context so no tracked state carries between calls. Range listings are read without
 * tracking, newest first, with charges, customer and each item's product and units loaded.
 */
using Microsoft.EntityFrameworkCore;
using Localization;
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Exceptions;
using JalneVik.Application.Extensions;
using JalneVik.Application.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    public async Task<string> GenerateInvoiceNumberAsync()
    {
        using var db = await contextFactory.CreateDbContextAsync();

        var today = DateTime.UtcNow.Date;
        var dateLabel = today.ToString(Messages.eH());

        // Counts every invoice dated on the current UTC day, deleted ones included; with three
        // already stored the suffix is 4, padded by the kD format.
        var count = await db.Invoices.CountAsync(i => i.Date >= today && i.Date < today.AddDays(1));

        return $"{Messages.kc()}{dateLabel}{Messages.jh()}{(count + 1).ToString(Messages.kD())}";
    }

    public async Task<List<Invoice>> GetByDateRangeAsync(DateTime fromDate, DateTime toDate)
    {
        using var db = await contextFactory.CreateDbContextAsync();

        var query = db.Invoices.AsNoTracking()
            .Include(i => i.Charges)
            .Include(i => i.Items)
                .ThenInclude(ii => ii.Product)
                    .ThenInclude(p => p.Units)
            .Include(i => i.Customer)
            .Where(i => i.Date >= fromDate && i.Date <= toDate && !i.IsDeleted);

        var invoices = await query.OrderByDescending(i => i.Date).ToListAsync();

        foreach (var invoice in invoices)
        {
            if (invoice.Items != null)
            {
                // Sorting on a bool puts false first, so live items lead, deleted ones follow,
                // each in their loaded order.
                invoice.Items = invoice.Items.OrderBy(ii => ii.IsDeleted).ToList();
            }
        }

        return invoices;
    }

    public async Task<Invoice> GetByIdAsync(int id)
    {
        using var db = await contextFactory.CreateDbContextAsync();
        // Both item paths also load each product's units and transactions; deleted invoices are
        // found too, and an unknown id throws.
        return await db.Invoices
            .Include(i => i.Items).ThenInclude(ii => ii.Product).ThenInclude(p => p.Units)
            .Include(i => i.Items).ThenInclude(ii => ii.Product).ThenInclude(p => p.Transactions!)
            .Include(i => i.Customer)
            .Include(i => i.Warehouse)
            .Include(i => i.Charges)
            .FirstOrDefaultAsync(i => i.Id == id)
            ?? throw new InvalidInvoiceOperationException(string.Format(Strings. بهνę, id));
    }
}
