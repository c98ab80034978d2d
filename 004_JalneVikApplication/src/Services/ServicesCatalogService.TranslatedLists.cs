/*
 * Returns read-only lists of service items, asset types and order statuses. Each list comes from
 * an untracked query on a context made for that call, and each is filtered so deleted rows never
 * appear and inactive ones appear only on request. Service items come back sorted by name, with
 * their JSON columns sanitized in memory. Asset types and statuses are ordered by SortOrder, then
 * by Id.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services.TranslationHelpers;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServicesCatalogService : IServicesCatalogService
{
    public async Task<List<ServiceItem>> GetAllAsync(bool includeInactive = false)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();

        var query = context.ServiceItems.AsNoTracking();

        // includeInactive only adds inactive rows; deleted rows stay hidden either way.
        query = query.Where(x => !x.IsDeleted && (includeInactive || x.IsActive));

        // Items are ordered by Name alone, with no tie-breaker.
        var list = await query.OrderBy(x => x.Name).ToListAsync();

        // The entities are untracked, so these in-memory replacements are never written back to
        // the database; stored values that fail sanitizing fall back to an empty array "[]".
        foreach (var item in list)
        {
            item.ConsumablesJson = JsonSanitizeHelper.Sanitize(item.ConsumablesJson, "[]");
            item.RequiredSkillsJson = JsonSanitizeHelper.Sanitize(item.RequiredSkillsJson, "[]");
            item.PartQualitiesJson = JsonSanitizeHelper.Sanitize(item.PartQualitiesJson, "[]");
            item.WarrantyProductIdsJson = JsonSanitizeHelper.Sanitize(item.WarrantyProductIdsJson, "[]");
        }

        return list;
    }
    public async Task<List<AssetType>> GetAllAssetTypesAsync(bool includeInactive = false)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();

        var query = context.AssetTypes.AsNoTracking()
            .Include(x => x.Fields)
            .Where(x => !x.IsDeleted && (includeInactive || x.IsActive))
            .OrderBy(x => x.SortOrder)
            .ThenBy(x => x.Id);

        // Fields are ordered in memory after loading, because Include does not apply the parent's
        // ordering to them.
        var list = await query.ToListAsync();
        foreach (var item in list)
        {
            // Include loads every field, deleted and inactive ones too, so the same visibility
            // rule as the parent is applied here in memory.
            item.Fields = item.Fields
                .Where(x => !x.IsDeleted && (includeInactive || x.IsActive))
                .OrderBy(x => x.SortOrder)
                .ThenBy(x => x.Id)
                .ToList();
        }

        return list;
    }
    public async Task<List<ServiceOrderStatus>> GetAllServiceOrderStatusesAsync(bool includeInactive = false)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();

        // Uses the same filter and order as GetOrderStatusesAsync in the catalog core.
        return await context.ServiceOrderStatuses.AsNoTracking()
            .Where(x => !x.IsDeleted && (includeInactive || x.IsActive))
            .OrderBy(x => x.SortOrder)
            .ThenBy(x => x.Id)
            .ToListAsync();
    }
}
