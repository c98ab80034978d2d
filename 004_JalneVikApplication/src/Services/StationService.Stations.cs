/*
 * Stores and edits printer stations with Entity Framework Core, opening a fresh context from the
 * factory in each method so no context outlives a call. Create and update first pass the incoming
 * station through NormalizeExclusions, which validates and trims it in place and rebuilds its
 * exclusion rows before any database work starts. Deletion only flags rows as deleted, so every
 * read and name-uniqueness check filters on IsDeleted. Each successful write is saved first and
 * then recorded through the audit service.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Manages stations — named printer routes (display / kitchen / etc.) — and the
/// per-station item exclusion list each one carries.
/// </summary>
public class StationService : IStationService
{
    private readonly IDbContextFactory<JalneVikDbContext> contextFactory;
    private readonly IAuditService auditService;

    public StationService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuditService auditService)
    {
        this.contextFactory = contextFactory;
        this.auditService = auditService;
    }

    /// <summary>
    /// Reads are untracked, so editing a returned station changes nothing in the database unless it
    /// is passed back to UpdateAsync.
    /// </summary>
    public async Task<List<Station>> GetAllAsync(bool includeInactive = false)
    {
        await using var context = await contextFactory.CreateDbContextAsync();

        var query = context.Stations.AsNoTracking()
            .Include(s => s.Items)
            .Where(s => !s.IsDeleted);

        if (!includeInactive)
            query = query.Where(s => s.IsActive);

        // Id breaks ties between stations sharing a DisplayOrder, so the list order stays stable
        // across calls.
        return await query
            .OrderBy(s => s.DisplayOrder)
            .ThenBy(s => s.Id)
            .ToListAsync();
    }

    public async Task<Station?> GetByIdAsync(int id)
    {
        await using var context = await contextFactory.CreateDbContextAsync();

        // Returns null for deleted stations, but inactive ones are still returned.
        return await context.Stations.AsNoTracking()
            .Include(s => s.Items)
            .FirstOrDefaultAsync(s => s.Id == id && !s.IsDeleted);
    }

    // Validates and tidies the station's fields, then returns its exclusion list
    // with invalid categories dropped and one entry per category.
    private static List<StationItem> NormalizeExclusions(Station f)
    {
        // Mutates the caller's object, so the trimmed name and the nulled blank IP are what gets
        // saved and checked for duplicates.
        f.Name = f.Name?.Trim() ?? string.Empty;
        if (f.Name.Length == 0)
            throw new ArgumentException("Station name is required.");

        f.PrinterIp = string.IsNullOrWhiteSpace(f.PrinterIp) ? null : f.PrinterIp.Trim();
        if (f.PrinterPort is < 1 or > 65535)
            throw new ArgumentException("Printer port must be between 1 and 65535.");
        if (f.PaperWidthMm is not (58 or 80))
            throw new ArgumentException("Paper width must be 58 or 80 mm.");

        // New objects carry only CategoryId and IsExcluded, and the last duplicate wins: input
        // [cat 3 excluded, cat 3 not excluded, cat -1] becomes a single row for cat 3 with
        // IsExcluded false.
        return (f.Items ?? new List<StationItem>())
            .Where(i => i.CategoryId >= 0)
            .GroupBy(i => i.CategoryId)
            .Select(g => new StationItem { CategoryId = g.Key, IsExcluded = g.Last().IsExcluded })
            .ToList();
    }

    public async Task<Station> CreateAsync(Station station)
    {
        var exclusions = NormalizeExclusions(station);

        await using var context = await contextFactory.CreateDbContextAsync();

        // Deleted stations are ignored, so a new station may reuse a deleted station's name.
        var duplicate = await context.Stations.AnyAsync(s => !s.IsDeleted && s.Name == station.Name);
        if (duplicate)
            throw new ArgumentException($"Station '{station.Name}' already exists.");

        // Zeroing Id lets the database assign the key, whatever the caller sent.
        station.Id = 0;
        station.IsDeleted = false;
        station.CreatedAt = DateTime.UtcNow;
        // Append new stations to the end of the screen list.
        var maxOrder = await context.Stations.MaxAsync(s => (int?)s.DisplayOrder);
        // The maximum is taken over all rows, deleted ones included; with a highest order of 4 the
        // new station gets 5, and an empty table gives null, so 1.
        station.DisplayOrder = (maxOrder ?? 0) + 1;
        station.Items = exclusions;

        context.Stations.Add(station);
        await context.SaveChangesAsync();

        // Logged after SaveChangesAsync so the audit entry records the generated Id.
        await auditService.LogAsync(AuditActionType.StationCreated, "Station", station.Id.ToString(),
            $"Station '{station.Name}' created");

        return station;
    }

    public async Task<Station> UpdateAsync(Station station)
    {
        var exclusions = NormalizeExclusions(station);

        await using var context = await contextFactory.CreateDbContextAsync();

        var existing = await context.Stations.Include(s => s.Items)
            .FirstOrDefaultAsync(s => s.Id == station.Id && !s.IsDeleted);
        if (existing is null)
            throw new ArgumentException("Station not found.");

        var duplicate = await context.Stations.AnyAsync(
            s => !s.IsDeleted && s.Id != station.Id && s.Name == station.Name);
        if (duplicate)
            throw new ArgumentException($"Station '{station.Name}' already exists.");

        // Only these fields are copied; DisplayOrder and CreatedAt keep their stored values.
        existing.Name = station.Name;
        existing.PrinterIp = station.PrinterIp;
        existing.PrinterPort = station.PrinterPort;
        existing.PaperWidthMm = station.PaperWidthMm;
        existing.IncludeAllItems = station.IncludeAllItems;
        existing.IsActive = station.IsActive;
        existing.UseCustomTicket = station.UseCustomTicket;
        existing.PrintLanguage = string.IsNullOrWhiteSpace(station.PrintLanguage)
            ? null : station.PrintLanguage;
        existing.TicketOptionsJson = string.IsNullOrWhiteSpace(station.TicketOptionsJson)
            ? null : station.TicketOptionsJson;

        // The old exclusion rows are removed and the new list attached in the same
        // SaveChangesAsync, so the station's exclusions are replaced rather than merged.
        context.StationItems.RemoveRange(existing.Items);
        existing.Items = exclusions;

        await context.SaveChangesAsync();

        await auditService.LogAsync(AuditActionType.StationUpdated, "Station", existing.Id.ToString(),
            $"Station '{existing.Name}' updated");

        return existing;
    }

    public async Task DeleteAsync(int id)
    {
        await using var context = await contextFactory.CreateDbContextAsync();

        // A missing or already-deleted id returns without error and writes no audit entry.
        var station = await context.Stations.FirstOrDefaultAsync(s => s.Id == id && !s.IsDeleted);
        if (station is null)
            return;

        station.IsDeleted = true;
        await context.SaveChangesAsync();

        await auditService.LogAsync(AuditActionType.StationDeleted, "Station", id.ToString(),
            $"Station '{station.Name}' deleted");
    }
}
