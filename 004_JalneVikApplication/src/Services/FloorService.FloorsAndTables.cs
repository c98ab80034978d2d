/*
 * Manages the floors of a floor plan and the dining tables placed on them, stored through Entity
 * Framework Core. Each public method creates its own short-lived context from the factory,
 * queries, changes and saves. Creates, renames and deletes are then written to the audit service.
 * Deletion is soft: rows get IsDeleted set, and every query here filters those rows out. New
 * tables get a starting spot on an eight-column grid, taken from how many live tables the floor
 * already has. The editor later overwrites those spots through SaveLayoutAsync and the canvas size
 * through SaveMapSizeAsync.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Kat krokisi/masa düzenleme işlemleri.
/// Soft delete — katlar ve masalar fiziksel olarak silinmez.
/// </summary>
public class FloorService : IFloorService
{
    /// <summary>
    /// Grid for default table placement: eight cells per row, each cell 112 by 92 layout units,
    /// with a 16-unit margin from the top-left corner.
    /// </summary>
    private const int GridColumns = 8;
    private const double CellWidth = 112d;
    private const double CellHeight = 92d;
    private const double GridMargin = 16d;
    private const int MaxBulkAdd = 300;

    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;

    public FloorService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService)
    {
        _contextFactory = contextFactory;
        _auditService = auditService;
    }

    /// <summary>
    /// The remainder picks the column and the integer quotient picks the row. For index 10, column
    /// 2 gives X = 16 + 2 * 112 = 240, and row 1 gives Y = 16 + 92 = 108.
    /// </summary>
    private static double ColumnX(int index) => GridMargin + index % GridColumns * CellWidth;

    private static double RowY(int index) => GridMargin + index / GridColumns * CellHeight;

    /// <summary>
    /// Names that parse as integers come first, in numeric order, and all other names follow
    /// alphabetically, ignoring case. For "10", "Bar" and "2" the order is 2, 10, Bar. Non-numeric
    /// names all get 0 as the second key, so the third key decides among them.
    /// </summary>
    private static IEnumerable<DiningTable> SortTables(IEnumerable<DiningTable> tables) =>
        tables
            .OrderBy(t => int.TryParse(t.Name, out _) ? 0 : 1)
            .ThenBy(t => int.TryParse(t.Name, out var number) ? number : 0)
            .ThenBy(t => t.Name, StringComparer.CurrentCultureIgnoreCase);

    // ==================== KATLAR ====================

    public async Task<List<Floor>> GetAllAsync()
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // The filtered Include loads only live tables. The entities come back untracked, so
        // changes made to them by callers are not saved.
        var floors = await context.Floors
            .AsNoTracking()
            .Include(f => f.Tables.Where(t => !t.IsDeleted))
            .Where(f => !f.IsDeleted)
            .OrderBy(f => f.DisplayOrder)
            .ThenBy(f => f.Id)
            .ToListAsync();

        // Tables are sorted in memory on the loaded lists, because the sort key depends on
        // int.TryParse.
        foreach (var floor in floors)
            floor.Tables = SortTables(floor.Tables).ToList();

        return floors;
    }

    public async Task<Floor> SaveFloorAsync(Floor floor)
    {
        var name = floor.Name?.Trim() ?? string.Empty;
        if (name.Length == 0) throw new ArgumentException("Kat adı boş olamaz.");

        await using var context = await _contextFactory.CreateDbContextAsync();

        // Excluding the floor's own Id lets a floor be saved again under its current name. A new
        // floor, with Id 0, is checked against every live floor.
        var exists = await context.Floors.AnyAsync(f => !f.IsDeleted && f.Id != floor.Id && f.Name == name);
        if (exists) throw new ArgumentException($"'{name}' adında bir kat zaten var.");

        if (floor.Id == 0)
        {
            var newFloor = new Floor { Name = name };
            // The max is taken over a nullable value, so an empty table gives null and the first
            // floor gets order 1. Deleted floors are not filtered out here, so their orders also
            // count.
            var maxOrder = await context.Floors.MaxAsync(f => (int?)f.DisplayOrder) ?? 0;
            newFloor.DisplayOrder = maxOrder + 1;
            newFloor.CreatedAt = DateTime.UtcNow;
            context.Floors.Add(newFloor);
            await context.SaveChangesAsync();

            await _auditService.LogAsync(AuditActionType.Create, "Kat", newFloor.Id.ToString(),
                $"Yeni kat: {name}");
            return newFloor;
        }

        // Only the name is copied from the argument, and any other fields on the passed floor are
        // ignored.
        var existing = await context.Floors.FirstOrDefaultAsync(f => f.Id == floor.Id && !f.IsDeleted)
                       ?? throw new ArgumentException("Kat bulunamadı.");
        existing.Name = name;
        await context.SaveChangesAsync();

        await _auditService.LogAsync(AuditActionType.Update, "Kat", existing.Id.ToString(),
            $"Kat güncellendi: {name}");
        return existing;
    }

    public async Task DeleteFloorAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // All tables are loaded, including ones already deleted, so one save marks the floor and
        // every table on it. A missing or already-deleted floor returns silently.
        var floor = await context.Floors
            .Include(f => f.Tables)
            .FirstOrDefaultAsync(f => f.Id == id && !f.IsDeleted);
        if (floor is null) return;

        floor.IsDeleted = true;
        foreach (var table in floor.Tables)
            table.IsDeleted = true;
        await context.SaveChangesAsync();

        await _auditService.LogAsync(AuditActionType.Delete, "Kat", id.ToString(),
            $"Kat silindi: {floor.Name}");
    }

    /// <summary>
    /// A floor's position in the list becomes its 1-based DisplayOrder, so [5, 3] gives floor 5
    /// order 1 and floor 3 order 2. Unknown ids are skipped, and floors missing from the list keep
    /// their old order.
    /// </summary>
    public async Task ReorderFloorsAsync(IReadOnlyList<int> orderedFloorIds)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var floors = await context.Floors.Where(f => !f.IsDeleted).ToListAsync();
        for (var i = 0; i < orderedFloorIds.Count; i++)
        {
            var floor = floors.FirstOrDefault(f => f.Id == orderedFloorIds[i]);
            if (floor is not null) floor.DisplayOrder = i + 1;
        }
        await context.SaveChangesAsync();
    }

    // ==================== MASALAR ====================

    public async Task<List<DiningTable>> AddTablesAsync(int floorId, int from, int to)
    {
        // The range is inclusive, so 1 to 300 is accepted and 1 to 301 is rejected.
        if (from < 1 || to < from) throw new ArgumentException("Geçersiz numara aralığı.");
        if (to - from + 1 > MaxBulkAdd)
            throw new ArgumentException($"Tek seferde en fazla {MaxBulkAdd} masa eklenebilir.");

        await using var context = await _contextFactory.CreateDbContextAsync();
        var floor = await context.Floors.FirstOrDefaultAsync(f => f.Id == floorId && !f.IsDeleted)
                    ?? throw new ArgumentException("Kat bulunamadı.");

        // Names are collected from live tables on every floor into a case-insensitive set, so
        // bulk-added numbers stay unique across the whole plan.
        var existingNames = (await context.DiningTables
            .Where(t => !t.IsDeleted)
            .Select(t => t.Name)
            .ToListAsync())
            .ToHashSet(StringComparer.CurrentCultureIgnoreCase);

        // Placement starts after the floor's existing tables. A floor holding 3 tables places its
        // next new table at grid index 3.
        var index = await context.DiningTables
            .CountAsync(t => t.FloorId == floorId && !t.IsDeleted);

        var created = new List<DiningTable>();
        for (var number = from; number <= to; number++)
        {
            var name = number.ToString();
            // Add returns false for a name already taken, so that number is skipped without using
            // a grid slot. If tables named 1 to 3 exist, adding 1 to 5 creates only 4 and 5, at
            // indices 3 and 4.
            if (existingNames.Add(name))
            {
                var table = new DiningTable
                {
                    FloorId = floorId,
                    Name = name,
                    PosX = ColumnX(index),
                    PosY = RowY(index),
                    CreatedAt = DateTime.UtcNow
                };
                context.DiningTables.Add(table);
                created.Add(table);
                index++;
            }
        }

        // All new tables are saved in one call. The audit entry is written only when something was
        // created, and it is logged against the floor.
        await context.SaveChangesAsync();

        if (created.Count > 0)
            await _auditService.LogAsync(AuditActionType.Create, "Kat", floorId.ToString(),
                $"{created.Count} masa ({from}-{to}), kat: {floor.Name}");

        return created;
    }

    public async Task<DiningTable> SaveTableAsync(DiningTable table)
    {
        var name = table.Name?.Trim() ?? string.Empty;
        if (name.Length == 0) throw new ArgumentException("Masa no boş olamaz.");

        await using var context = await _contextFactory.CreateDbContextAsync();

        // Table names must be unique among live tables on all floors. The comparison is done by
        // the database query.
        var exists = await context.DiningTables.AnyAsync(t =>
            !t.IsDeleted && t.Id != table.Id && t.Name == name);
        if (exists) throw new ArgumentException($"'{name}' numaralı başka bir masa var.");

        if (table.Id == 0)
        {
            var floorExists = await context.Floors.AnyAsync(f => f.Id == table.FloorId && !f.IsDeleted);
            if (!floorExists) throw new ArgumentException("Kat bulunamadı.");

            // A single new table takes the next free grid slot, the same way as in the bulk add.
            var index = await context.DiningTables.CountAsync(t => t.FloorId == table.FloorId && !t.IsDeleted);
            var newTable = new DiningTable
            {
                FloorId = table.FloorId,
                Name = name,
                PosX = ColumnX(index),
                PosY = RowY(index),
                CreatedAt = DateTime.UtcNow
            };
            context.DiningTables.Add(newTable);
            await context.SaveChangesAsync();

            await _auditService.LogAsync(AuditActionType.Create, "Masa", newTable.Id.ToString(),
                $"Yeni masa: {name}");
            return newTable;
        }

        // Only the name changes, and the FloorId and position passed in are ignored.
        var existing = await context.DiningTables.FirstOrDefaultAsync(t => t.Id == table.Id && !t.IsDeleted)
                       ?? throw new ArgumentException("Masa bulunamadı.");
        existing.Name = name;
        await context.SaveChangesAsync();

        await _auditService.LogAsync(AuditActionType.Update, "Masa", existing.Id.ToString(),
            $"Masa güncellendi: {name}");
        return existing;
    }

    public async Task DeleteTableAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // A missing or already-deleted table returns silently.
        var table = await context.DiningTables.FirstOrDefaultAsync(t => t.Id == id && !t.IsDeleted);
        if (table is null) return;

        table.IsDeleted = true;
        await context.SaveChangesAsync();

        await _auditService.LogAsync(AuditActionType.Delete, "Masa", id.ToString(),
            $"Masa silindi: {table.Name}");
    }

    public async Task SaveMapSizeAsync(int floorId, double width, double height)
    {
        // Sizes outside 100 to 10000 inclusive are ignored without an error. Accepted values are
        // rounded to whole units with Math.Round's default midpoint-to-even rule, so 812.6 becomes
        // 813 and 812.5 becomes 812.
        if (width < 100d || height < 100d || width > 10000d || height > 10000d) return;

        await using var context = await _contextFactory.CreateDbContextAsync();
        var floor = await context.Floors.FirstOrDefaultAsync(f => f.Id == floorId && !f.IsDeleted);
        if (floor is null) return;

        floor.MapWidth = Math.Round(width);
        floor.MapHeight = Math.Round(height);
        await context.SaveChangesAsync();
    }

    public async Task SaveLayoutAsync(IReadOnlyList<DiningTable> tables)
    {
        // An empty list returns before any context is opened.
        if (tables.Count == 0) return;

        await using var context = await _contextFactory.CreateDbContextAsync();
        // Only ids that match live tables are updated, and unknown or deleted ids in the input are
        // skipped.
        var ids = tables.Select(t => t.Id).ToList();
        var existing = await context.DiningTables
            .Where(t => ids.Contains(t.Id) && !t.IsDeleted)
            .ToListAsync();

        foreach (var table in existing)
        {
            // If an id appears more than once in the input, its first entry is used.
            var incoming = tables.First(t => t.Id == table.Id);
            // Negative coordinates are clamped to the canvas edge, so -12 becomes 0.
            table.PosX = Math.Max(0d, incoming.PosX);
            table.PosY = Math.Max(0d, incoming.PosY);
        }

        await context.SaveChangesAsync();
    }
}
