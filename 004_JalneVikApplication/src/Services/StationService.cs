/*
 * Each method opens its own short-lived context from the factory, so no tracked state is shared
 * between calls. Reads use no-tracking queries and skip soft-deleted rows. Create and update first
 * run SanitizeItems, which normalises the station in place and returns a deduplicated routing
 * list. They then check that the name is unique among non-deleted stations, save, and write the
 * audit entry only after the save succeeds.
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
        private readonly JalneVik.Application.Interfaces.IAuditService _auditService;

        public StationService(IDbContextFactory<JalneVikDbContext> contextFactory, JalneVik.Application.Interfaces.IAuditService auditService)
        {
            _contextFactory = contextFactory;
            _auditService = auditService;
        }

        public async Task<List<Station>> GetAllAsync(bool includeInactive = false)
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            // Deleted stations are always excluded, and inactive ones are excluded unless
            // includeInactive is true. Ordering by Id after DisplayOrder keeps the order stable
            // when display orders tie.
            return await context.Stations.AsNoTracking()
                .Include(s => s.Items)
                .Where(s => !s.IsDeleted && (includeInactive || s.IsActive))
                .OrderBy(s => s.DisplayOrder)
                .ThenBy(s => s.Id)
                .ToListAsync();
        }

        public async Task<Station?> GetByIdAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            return await context.Stations.AsNoTracking()
                .Include(s => s.Items)
                .FirstOrDefaultAsync(s => s.Id == id && !s.IsDeleted);
        }

        /// <summary>
        /// Changes the passed station in place by trimming the name and turning a blank IP into
        /// null. It throws on a bad name, port or paper width before any database work starts.
        /// </summary>
        private static List<StationItem> SanitizeItems(Station station)
        {
            station.Name = station.Name?.Trim() ?? string.Empty;

            if (string.IsNullOrWhiteSpace(station.Name))
            {
                throw UserErrors.WithText(new ArgumentException("Station name is required"), "Station name is required");
            }

            station.PrinterIp = string.IsNullOrWhiteSpace(station.PrinterIp) ? null : station.PrinterIp.Trim();

            if (station.PrinterPort <= 0 || station.PrinterPort > 65535)
            {
                throw UserErrors.WithText(new ArgumentException("Printer port must be between 1 and 65535"), "Printer port must be between 1 and 65535");
            }

            if (station.PaperWidthMm != 58 && station.PaperWidthMm != 80)
            {
                throw UserErrors.WithText(new ArgumentException("Paper width must be 58 or 80 mm"), "Paper width must be 58 or 80 mm");
            }

            // Drops entries with a negative CategoryId and keeps one entry per category, taking
            // the last flag. For example, (3,false), (3,true) and (-1,false) become a single
            // (3,true). The new objects carry no Ids from the input.
            return (station.Items ?? new List<StationItem>())
                .Where(i => i.CategoryId >= 0)
                .GroupBy(i => i.CategoryId)
                .Select(g => new StationItem { CategoryId = g.Key, IsExcluded = g.Last().IsExcluded })
                .ToList();
        }

        public async Task<Station> CreateAsync(Station station)
        {
            var items = SanitizeItems(station);

            using var context = await _contextFactory.CreateDbContextAsync();

            // The name is compared after trimming, and a soft-deleted station with the same name
            // does not block reuse.
            if (await context.Stations.AnyAsync(s => !s.IsDeleted && s.Name == station.Name))
            {
                throw UserErrors.WithText(new ArgumentException($"Station '{station.Name}' already exists"), "Station '{0}' already exists", station.Name);
            }

            // Clearing Id makes EF insert a new row; the caller's object itself is added and
            // returned with the generated Id.
            station.Id = 0;
            station.IsDeleted = false;
            station.CreatedAt = DateTime.UtcNow;
            // The maximum is taken over all rows, including deleted ones. The nullable cast makes
            // an empty table give 0, so the first station gets 1; a maximum of 4 gives 5.
            station.DisplayOrder = (await context.Stations.MaxAsync(s => (int?)s.DisplayOrder) ?? 0) + 1;
            station.Items = items;
            context.Stations.Add(station);
            await context.SaveChangesAsync();
            // The audit runs after the save, so a failed save leaves no audit entry, while a
            // failed audit leaves the station already saved.
            await _auditService.LogAsync(
                AuditActionType.StationCreated,
                AuditEntityTypes.Station,
                entityId: station.Id.ToString(),
                details: $"Station '{station.Name}' created",
                userId: null,
                userType: null);
            return station;
        }

        public async Task<Station> UpdateAsync(Station station)
        {
            var items = SanitizeItems(station);

            using var context = await _contextFactory.CreateDbContextAsync();

            // Loaded with tracking and with its Items so the old routing rows can be removed
            // below.
            var entity = await context.Stations.Include(s => s.Items).FirstOrDefaultAsync(s => s.Id == station.Id && !s.IsDeleted);
            if (entity == null)
            {
                throw UserErrors.WithText(new ArgumentException("Station not found"), "Station not found");
            }

            if (await context.Stations.AnyAsync(s => !s.IsDeleted && s.Id != station.Id && s.Name == station.Name))
            {
                throw UserErrors.WithText(new ArgumentException($"Station '{station.Name}' already exists"), "Station '{0}' already exists", station.Name);
            }

            // DisplayOrder, CreatedAt and IsDeleted are not copied, so an update never changes
            // them.
            entity.Name = station.Name;
            entity.PrinterIp = station.PrinterIp;
            entity.PrinterPort = station.PrinterPort;
            entity.PaperWidthMm = station.PaperWidthMm;
            entity.IncludeAllItems = station.IncludeAllItems;
            entity.IsActive = station.IsActive;
            entity.UseCustomTicket = station.UseCustomTicket;
            entity.PrintLanguage = string.IsNullOrWhiteSpace(station.PrintLanguage) ? null : station.PrintLanguage;
            entity.TicketOptionsJson = string.IsNullOrWhiteSpace(station.TicketOptionsJson) ? null : station.TicketOptionsJson;

            // The old routing rows are deleted and replaced by the sanitised list in the same
            // SaveChanges call.
            context.StationItems.RemoveRange(entity.Items);
            entity.Items = items;

            await context.SaveChangesAsync();
            await _auditService.LogAsync(
                AuditActionType.StationUpdated,
                AuditEntityTypes.Station,
                entityId: entity.Id.ToString(),
                details: $"Station '{entity.Name}' updated",
                userId: null,
                userType: null);
            return entity;
        }

        public async Task DeleteAsync(int id)
        {
            // Soft delete that keeps the station's routing rows. An unknown or already-deleted id
            // is a silent no-op and writes no audit entry.
            using var context = await _contextFactory.CreateDbContextAsync();

            var station = await context.Stations.FirstOrDefaultAsync(s => s.Id == id && !s.IsDeleted);
            if (station != null)
            {
                station.IsDeleted = true;
                await context.SaveChangesAsync();
                await _auditService.LogAsync(
                AuditActionType.StationDeleted,
                AuditEntityTypes.Station,
                entityId: id.ToString(),
                details: $"Station '{station.Name}' deleted",
                userId: null,
                userType: null);
            }
        }
    }
}
