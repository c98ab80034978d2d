/*
 * Reads the service catalogue and the staff list, creating a fresh no-tracking context for each
 * call. Services are loaded with their resources, options and parts. A second query then fetches
 * every referenced product once, and each product's name and retail price are copied onto the
 * resources and parts in memory.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServicesCatalogService : IServicesCatalogService
{
    // ── GetServicesAsync ──────────────────────────────────────────────────────

    public async Task<List<ServiceItem>> GetServicesAsync(bool includeInactive)
    {
        using JalneVikDbContext dbCtx = await dbContextFactory.CreateDbContextAsync();

        // Deleted rows are always excluded, and inactive ones only when includeInactive is false.
        // Id breaks ties between equal names so the order is stable.
        List<ServiceItem> svcs = await dbCtx.ServiceItems.AsNoTracking()
            .Include(s => s.Resources)
            .Include(s => s.Options).ThenInclude(o => o.Parts)
            .Where(s => !s.IsDeleted && (includeInactive || s.IsActive))
            .OrderBy(s => s.Name).ThenBy(s => s.Id)
            .ToListAsync();

        // Collects product ids from both resources and option parts, deduplicated, so one query
        // covers them all.
        List<int> productIds = svcs
            .SelectMany(s => s.Resources.Select(r => r.ProductId)
                .Concat(s.Options.SelectMany(o => o.Parts.Select(p => p.ProductId))))
            .Distinct().ToList();

        var pds = (await dbCtx.Products.AsNoTracking()
            .Include(p => p.Promotions)
            .Where(p => productIds.Contains(p.Id))
            .ToListAsync())
            .ToDictionary(p => p.Id, p => new { p.Name, p.RetailPrice });

        foreach (ServiceResource res in svcs.SelectMany(s => s.Resources))
        {
            // A product absent from the lookup leaves both name and price null.
            res.ProductName = pds.GetValueOrDefault(res.ProductId)?.Name;
            res.RetailPrice = pds.GetValueOrDefault(res.ProductId)?.RetailPrice;
        }

        foreach (ServiceOptionPart part in svcs
                     .SelectMany(s => s.Options)
                     .SelectMany(o => o.Parts))
        {
            part.ProductName = pds.GetValueOrDefault(part.ProductId)?.Name;
            part.RetailPrice = pds.GetValueOrDefault(part.ProductId)?.RetailPrice;
        }

        // Options are sorted here in memory, by SortOrder first and then by Id on ties, because
        // the query does not order the included options.
        foreach (ServiceItem svc in svcs)
            svc.Options = svc.Options.OrderBy(o => o.SortOrder).ThenBy(o => o.Id).ToList();

        return svcs;
    }

    // ── GetWorkersAsync ───────────────────────────────────────────────────────

    public async Task<List<Worker>> GetWorkersAsync(bool includeInactive)
    {
        using JalneVikDbContext dbCtx = await dbContextFactory.CreateDbContextAsync();
        // Uses the same deleted and inactive filter and the same name-then-Id ordering as the
        // services query.
        return await dbCtx.Workers.AsNoTracking()
            .Where(w => !w.IsDeleted && (includeInactive || w.IsActive))
            .OrderBy(w => w.Name).ThenBy(w => w.Id)
            .ToListAsync();
    }
}
