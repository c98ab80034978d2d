/*
 * Keeps the restaurant's floors and their dining tables in the database, along with each floor's
 * map size and where each table sits on the map. Each public method opens its own short-lived
 * context from the factory, does one query-and-save, and disposes it, so calls share no tracked
 * entities. Every read and lookup filters out rows flagged IsDeleted. Creations, renames and
 * deletions are written to the audit service only after SaveChangesAsync succeeds. Reordering, map
 * size and layout saves are not audited.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Floor and table management. Floors and tables are never removed physically, only
/// flagged as deleted.
/// </summary>
public class FloorService : IFloorService
{
    // Table grid geometry used when placing new tables.
    private const int GridColumns = 8;
    /// <summary>
    /// Pixel size of one grid cell; a new table's position index becomes a column (index mod 8) and
    /// a row (index div 8).
    /// </summary>
    private const double CellWidth = 112;
    private const double CellHeight = 92;
    private const double CellPadding = 16;
    // Guard against accidental huge fills.
    private const int MaximumBulkTableCount = 300;

    /// <summary>
    /// A factory rather than a single context, so each call gets a fresh context with its own
    /// change tracker.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> contextFactory;
    private readonly IAuditService auditService;

    public FloorService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService)
    {
        this.contextFactory = contextFactory;
        this.auditService = auditService;
    }

    public async Task<List<Floor>> GetAllAsync()
    {
        await using JalneVikDbContext context = await contextFactory.CreateDbContextAsync();
        // The filtered Include loads only live tables, and the floors come back ordered by
        // DisplayOrder, with Id breaking ties.
        List<Floor> floors = await context.Floors.AsNoTracking()
            .Include(floor => floor.Tables.Where(table => !table.IsDeleted))
            .Where(floor => !floor.IsDeleted)
            .OrderBy(floor => floor.DisplayOrder)
            .ThenBy(floor => floor.Id)
            .ToListAsync();

        foreach (Floor floor in floors)
        {
            // Tables are sorted in memory because SortTables uses int.TryParse, which a database
            // query cannot run.
            floor.Tables = SortTables(floor.Tables).ToList();
        }

        return floors;
    }

    public async Task<Floor> SaveFloorAsync(Floor floor)
    {
        // A null name becomes empty, so it fails the same check as a blank one. The trimmed value
        // is what gets compared and stored.
        string name = floor.Name?.Trim() ?? string.Empty;
        if (name.Length == 0)
        {
            throw new ArgumentException("Floor name is required.");
        }

        await using JalneVikDbContext context = await contextFactory.CreateDbContextAsync();
        // The name is compared with live floors other than this one, so saving a floor under its
        // own unchanged name passes.
        bool duplicate = await context.Floors.AnyAsync(existing =>
            !existing.IsDeleted && existing.Id != floor.Id && existing.Name == name);
        if (duplicate)
        {
            throw new ArgumentException($"A floor named '{name}' already exists.");
        }

        if (floor.Id == 0)
        {
            // Only the name is taken from the input; any other field the caller set on a new floor
            // is ignored.
            Floor created = new() { Name = name };
            // The cast to int? makes MaxAsync return null on an empty table instead of throwing.
            // null + 1 stays null, so ?? gives 1. With a current maximum of 3, the result is 4.
            // Deleted floors count toward the maximum.
            created.DisplayOrder = (await context.Floors.MaxAsync(existing => (int?)existing.DisplayOrder)) + 1 ?? 1;
            created.CreatedAt = DateTime.UtcNow;
            context.Floors.Add(created);
            await context.SaveChangesAsync();

            await auditService.LogAsync(AuditActionType.FloorCreated, "Floor", created.Id.ToString(),
                $"Created floor {name}.");
            return created;
        }
        else
        {
            Floor existing = await context.Floors.FirstOrDefaultAsync(item => item.Id == floor.Id && !item.IsDeleted)
                             ?? throw new ArgumentException("Floor could not be found.");
            // An update changes only the name; display order and map size stay as stored.
            existing.Name = name;
            await context.SaveChangesAsync();

            await auditService.LogAsync(AuditActionType.FloorUpdated, "Floor", existing.Id.ToString(),
                $"Updated floor {name}.");
            return existing;
        }
    }

    public async Task DeleteFloorAsync(int id)
    {
        await using JalneVikDbContext context = await contextFactory.CreateDbContextAsync();
        // All of the floor's tables are loaded, deleted ones included, so every one of them is
        // flagged along with the floor.
        Floor? floor = await context.Floors.Include(item => item.Tables)
            .FirstOrDefaultAsync(item => item.Id == id && !item.IsDeleted);
        if (floor is null)
        {
            // A missing or already deleted floor is a silent no-op, so repeating a delete is
            // harmless.
            return;
        }

        // The floor and its tables are flagged as deleted rather than physically removed.
        floor.IsDeleted = true;
        foreach (DiningTable table in floor.Tables)
        {
            table.IsDeleted = true;
        }

        await context.SaveChangesAsync();
        await auditService.LogAsync(AuditActionType.FloorDeleted, "Floor", id.ToString(), $"Deleted floor {floor.Name}.");
    }

    public async Task ReorderFloorsAsync(IReadOnlyList<int> orderedFloorIds)
    {
        await using JalneVikDbContext context = await contextFactory.CreateDbContextAsync();
        // Deleted floors are left out, so an id that belongs to one finds no match and is skipped.
        List<Floor> floors = await context.Floors.Where(floor => !floor.IsDeleted).ToListAsync();

        for (int index = 0; index < orderedFloorIds.Count; index++)
        {
            Floor? floor = floors.FirstOrDefault(item => item.Id == orderedFloorIds[index]);
            if (floor is not null)
            {
                // Display order is 1-based and follows the position in the list. Floors missing
                // from the list keep their old order. If an id appears twice, the later index
                // wins.
                floor.DisplayOrder = index + 1;
            }
        }

        await context.SaveChangesAsync();
    }

    public async Task<List<DiningTable>> AddTablesAsync(int floorId, int from, int to)
    {
        if (from < 1 || to < from)
        {
            throw new ArgumentException("The numbering range is not valid.");
        }

        // The range is inclusive, so 1 to 300 (300 tables) is accepted and 1 to 301 is rejected.
        if (to - from + 1 > MaximumBulkTableCount)
        {
            throw new ArgumentException($"Add at most {MaximumBulkTableCount} tables in one go.");
        }

        await using JalneVikDbContext context = await contextFactory.CreateDbContextAsync();
        Floor floor = await context.Floors.FirstOrDefaultAsync(item => item.Id == floorId && !item.IsDeleted)
                      ?? throw new ArgumentException("Floor could not be found.");

        // Match existing names case-insensitively so we never create duplicates.
        HashSet<string> existingNames = (await context.DiningTables
                .Where(table => !table.IsDeleted)
                .Select(table => table.Name)
                .ToListAsync())
            .ToHashSet(StringComparer.CurrentCultureIgnoreCase);

        // New tables get sequential grid positions after any existing tables on the floor.
        int position = await context.DiningTables.CountAsync(table => table.FloorId == floorId && !table.IsDeleted);

        List<DiningTable> created = [];
        for (int number = from; number <= to; number++)
        {
            string name = number.ToString();
            // HashSet.Add returns false when the name is already present. For example, if tables 1
            // and 2 exist, the range 1 to 4 creates only 3 and 4.
            if (!existingNames.Add(name))
            {
                continue;
            }

            DiningTable table = new()
            {
                FloorId = floor.Id,
                Name = name,
                PosX = CellX(position),
                PosY = CellY(position),
                CreatedAt = DateTime.UtcNow
            };
            context.DiningTables.Add(table);
            created.Add(table);
            // Position only advances for tables that are actually created, so skipped numbers
            // leave no gaps in the grid.
            position++;
        }

        await context.SaveChangesAsync();

        // An empty result (every number already taken) still calls SaveChangesAsync but writes no
        // audit entry.
        if (created.Count > 0)
        {
            await auditService.LogAsync(AuditActionType.FloorCreated, "Floor", floorId.ToString(),
                $"Added {created.Count} tables ({from}-{to}) to {floor.Name}.");
        }

        return created;
    }

    public async Task<DiningTable> SaveTableAsync(DiningTable table)
    {
        string name = table.Name?.Trim() ?? string.Empty;
        if (name.Length == 0)
        {
            throw new ArgumentException("Table number / name is required.");
        }

        await using JalneVikDbContext context = await contextFactory.CreateDbContextAsync();
        // Table names must be unique across all floors, not only within the target floor.
        bool duplicate = await context.DiningTables.AnyAsync(existing =>
            !existing.IsDeleted && existing.Id != table.Id && existing.Name == name);
        if (duplicate)
        {
            throw new ArgumentException($"A table named '{name}' already exists.");
        }

        if (table.Id == 0)
        {
            // The floor is checked only when creating a table. An update never moves a table to
            // another floor.
            bool floorExists = await context.Floors.AnyAsync(floor => floor.Id == table.FloorId && !floor.IsDeleted);
            if (!floorExists)
            {
                throw new ArgumentException("Floor could not be found.");
            }

            // Place manually added tables after existing ones on the grid.
            int position = await context.DiningTables.CountAsync(existing =>
                existing.FloorId == table.FloorId && !existing.IsDeleted);

            // A new entity is built from the trimmed name and FloorId. The caller's position
            // values are replaced by the next grid cell.
            DiningTable created = new()
            {
                FloorId = table.FloorId,
                Name = name,
                PosX = CellX(position),
                PosY = CellY(position),
                CreatedAt = DateTime.UtcNow
            };
            context.DiningTables.Add(created);
            await context.SaveChangesAsync();

            await auditService.LogAsync(AuditActionType.FloorCreated, "Table", created.Id.ToString(),
                $"Created table {name}.");
            return created;
        }

        DiningTable existing = await context.DiningTables.FirstOrDefaultAsync(item => item.Id == table.Id && !item.IsDeleted)
                               ?? throw new ArgumentException("Table could not be found.");
        // Renaming leaves the position and floor unchanged.
        existing.Name = name;
        await context.SaveChangesAsync();

        await auditService.LogAsync(AuditActionType.FloorUpdated, "Table", existing.Id.ToString(),
            $"Updated table {name}.");
        return existing;
    }

    public async Task DeleteTableAsync(int id)
    {
        await using JalneVikDbContext context = await contextFactory.CreateDbContextAsync();
        DiningTable? table = await context.DiningTables.FirstOrDefaultAsync(item => item.Id == id && !item.IsDeleted);
        if (table is null)
        {
            // Unknown or already deleted ids are ignored without error.
            return;
        }

        table.IsDeleted = true;
        await context.SaveChangesAsync();
        await auditService.LogAsync(AuditActionType.FloorDeleted, "Table", id.ToString(), $"Deleted table {table.Name}.");
    }

    public async Task SaveMapSizeAsync(int floorId, double width, double height)
    {
        // Sizes outside 100 to 10000 (inclusive) on either axis are dropped silently rather than
        // raising an error.
        if (width < 100 || height < 100 ||
            width > 10000 || height > 10000)
        {
            return;
        }

        await using JalneVikDbContext context = await contextFactory.CreateDbContextAsync();
        Floor? floor = await context.Floors.FirstOrDefaultAsync(item => item.Id == floorId && !item.IsDeleted);
        if (floor is null)
        {
            return;
        }

        // Rounded to whole units. Math.Round uses banker's rounding, so 250.5 becomes 250 and
        // 250.6 becomes 251.
        floor.MapWidth = Math.Round(width);
        floor.MapHeight = Math.Round(height);
        await context.SaveChangesAsync();
    }

    public async Task SaveLayoutAsync(IReadOnlyList<DiningTable> tables)
    {
        // Returning early avoids opening a context when there is nothing to save.
        if (tables.Count == 0)
        {
            return;
        }

        await using JalneVikDbContext context = await contextFactory.CreateDbContextAsync();
        List<int> ids = tables.Select(table => table.Id).ToList();
        // Input entries whose id has no live row are ignored.
        List<DiningTable> existing = await context.DiningTables
            .Where(table => ids.Contains(table.Id) && !table.IsDeleted)
            .ToListAsync();

        foreach (DiningTable table in existing)
        {
            // Every loaded row came from an id in the input, so First always finds a match. With
            // duplicate ids, the first entry wins.
            DiningTable position = tables.First(item => item.Id == table.Id);
            // Negative coordinates are clamped to 0 so a table cannot be stored off the top or
            // left of the map.
            table.PosX = Math.Max(0, position.PosX);
            table.PosY = Math.Max(0, position.PosY);
        }

        await context.SaveChangesAsync();
    }

    /// <summary>
    /// Numeric names come first because false sorts before true, then by numeric value, then by
    /// case-insensitive name. For example, "10", "Bar" and "2" sort as 2, 10, Bar. Non-numeric
    /// names all share 0 and fall through to the name order.
    /// </summary>
    private static IEnumerable<DiningTable> SortTables(IEnumerable<DiningTable> tables) =>
        tables
            .OrderBy(table => !int.TryParse(table.Name, out _))
            .ThenBy(table => int.TryParse(table.Name, out int number) ? number : 0)
            .ThenBy(table => table.Name, StringComparer.CurrentCultureIgnoreCase);

    /// <summary>
    /// Position 9 is column 1, so X = 16 + 1 × 112 = 128.
    /// </summary>
    private static double CellX(int position) => CellPadding + (position % GridColumns) * CellWidth;

    /// <summary>
    /// Integer division gives the row. Position 9 is row 1, so Y = 16 + 1 × 92 = 108.
    /// </summary>
    private static double CellY(int position) => CellPadding + (position / GridColumns) * CellHeight;
}
