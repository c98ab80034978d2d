/*
 * Manages printer station records: listing, fetching, creating, updating and soft-deleting them,
 * and writing an audit entry after each successful save on create, update and delete. Each public
 * method opens its own short-lived context from the factory, so calls share no tracked state.
 * Create and update both run Sanitize before any database work; it normalizes and validates the
 * incoming station and returns a deduplicated item list. Validation failures, duplicate names and
 * a missing station on update surface as ArgumentException. Deleted stations stay in the table
 * flagged IsDeleted and are excluded from reads and name checks.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public class StationService : IStationService
    {
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;

        public StationService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService)
        {
            _contextFactory = contextFactory;
            _auditService = auditService;
        }

        /// <summary>
        /// When includeInactive is false, only active stations are returned. Ordering by
        /// DisplayOrder and then Id keeps stations that share a DisplayOrder in a stable order.
        /// </summary>
        public async Task<List<Station>> GetAllAsync(bool includeInactive = false)
        {
            using var ctx = await _contextFactory.CreateDbContextAsync();
            return await ctx.Stations.AsNoTracking()
                .Include(s => s.Items)
                .Where(s => !s.IsDeleted && (includeInactive || s.IsActive))
                .OrderBy(s => s.DisplayOrder)
                .ThenBy(s => s.Id)
                .ToListAsync();
        }

        public async Task<Station?> GetByIdAsync(int id)
        {
            using var ctx = await _contextFactory.CreateDbContextAsync();
            return await ctx.Stations.AsNoTracking()
                .Include(s => s.Items)
                .FirstOrDefaultAsync(s => s.Id == id && !s.IsDeleted);
        }

        /// <summary>
        /// Mutates the passed station in place (Name, PrinterIp) and throws on an empty name, a
        /// port outside 1–65535, or a paper width other than 58 or 80. For items with CategoryId 3
        /// (excluded), 3 (not excluded) and -1, the result is a single new item with CategoryId 3
        /// and IsExcluded false. The returned items carry only CategoryId and IsExcluded.
        /// </summary>
        private static List<StationItem> Sanitize(Station s)
        {
            // A null name becomes empty here and is then rejected by the check below.
            s.Name = s.Name?.Trim() ?? string.Empty;
            if (string.IsNullOrWhiteSpace(s.Name))
                throw new ArgumentException("Station name is required.");
            s.PrinterIp = string.IsNullOrWhiteSpace(s.PrinterIp) ? null : s.PrinterIp.Trim();
            if (s.PrinterPort < 1 || s.PrinterPort > 65535)
                throw new ArgumentException("Printer port must be between 1 and 65535.");
            if (s.PaperWidthMm != 58 && s.PaperWidthMm != 80)
                throw new ArgumentException("Paper width must be 58 or 80 mm.");

            // One entry per category — the last one wins; ignore junk ids.
            return (s.Items ?? new List<StationItem>())
                .Where(i => i.CategoryId >= 0)
                .GroupBy(i => i.CategoryId)
                .Select(g => new StationItem { CategoryId = g.Key, IsExcluded = g.Last().IsExcluded })
                .ToList();
        }

        public async Task<Station> CreateAsync(Station station)
        {
            var items = Sanitize(station);
            using var ctx = await _contextFactory.CreateDbContextAsync();

            if (await ctx.Stations.AnyAsync(s => !s.IsDeleted && s.Name == station.Name))
                throw new ArgumentException($"Station \"{station.Name}\" already exists.");

            // Resetting Id and IsDeleted makes the row insert as a new, visible station whatever
            // the caller sent.
            station.Id = 0;
            station.IsDeleted = false;
            station.CreatedAt = DateTime.UtcNow;
            // Takes the maximum across all rows, soft-deleted ones included, and adds one. With no
            // rows the null maximum becomes 0, so the first station gets 1; with orders 1, 2 and 5
            // the new station gets 6.
            station.DisplayOrder = (await ctx.Stations.MaxAsync(s => (int?)s.DisplayOrder) ?? 0) + 1;
            station.Items = items;

            ctx.Stations.Add(station);
            await ctx.SaveChangesAsync();

            // The log call follows SaveChangesAsync because station.Id is only assigned once the
            // insert is saved.
            await _auditService.LogAsync(AuditActionType.StationCreated,
                ReferenceType.Setting, station.Id.ToString(), $"Station \"{station.Name}\" created");
            return station;
        }

        // Updates everything except DisplayOrder.
        public async Task<Station> UpdateAsync(Station station)
        {
            var items = Sanitize(station);
            using var ctx = await _contextFactory.CreateDbContextAsync();

            // Loaded with tracking so that the field assignments below are written back on save.
            var existing = await ctx.Stations.Include(s => s.Items)
                .FirstOrDefaultAsync(s => s.Id == station.Id && !s.IsDeleted);
            if (existing == null)
                throw new ArgumentException("Station not found.");

            // The station's own Id is excluded so that keeping its current name does not count as
            // a conflict.
            if (await ctx.Stations.AnyAsync(s => !s.IsDeleted && s.Id != station.Id && s.Name == station.Name))
                throw new ArgumentException($"Station \"{station.Name}\" already exists.");

            existing.Name = station.Name;
            existing.PrinterIp = station.PrinterIp;
            existing.PrinterPort = station.PrinterPort;
            existing.PaperWidthMm = station.PaperWidthMm;
            existing.IncludeAllItems = station.IncludeAllItems;
            existing.IsActive = station.IsActive;
            existing.UseCustomTicket = station.UseCustomTicket;
            // Blank strings are stored as null, both here and for the ticket options below.
            existing.PrintLanguage = string.IsNullOrWhiteSpace(station.PrintLanguage) ? null : station.PrintLanguage;
            existing.TicketOptionsJson = string.IsNullOrWhiteSpace(station.TicketOptionsJson)
                ? null : station.TicketOptionsJson;

            // The old item rows are deleted and replaced wholesale by the sanitized list instead
            // of being matched one by one.
            ctx.StationItems.RemoveRange(existing.Items);
            existing.Items = items;

            await ctx.SaveChangesAsync();
            await _auditService.LogAsync(AuditActionType.StationUpdated,
                ReferenceType.Setting, existing.Id.ToString(), $"Station \"{existing.Name}\" updated");
            return existing;
        }

        public async Task DeleteAsync(int id)
        {
            using var ctx = await _contextFactory.CreateDbContextAsync();
            // A missing or already deleted id returns quietly without an audit entry.
            var station = await ctx.Stations.FirstOrDefaultAsync(s => s.Id == id && !s.IsDeleted);
            if (station == null) return;

            // Soft delete: the row remains, so its DisplayOrder still counts toward the maximum
            // used in CreateAsync.
            station.IsDeleted = true;
            await ctx.SaveChangesAsync();
            await _auditService.LogAsync(AuditActionType.StationDeleted,
                ReferenceType.Setting, id.ToString(), $"Station \"{station.Name}\" deleted");
        }
    }
}
