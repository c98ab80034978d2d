/*
 * Loads and edits a restaurant's floors and dining tables through a fresh database context per
 * call, so no tracked entities outlive a method. Deletes set IsDeleted instead of removing rows,
 * and every query filters on that flag. New tables get a position from an 8-column placement grid,
 * indexed by how many live tables the floor already has. Name checks, bulk creation, reordering
 * and layout saves each run in one context and commit with SaveChanges. Create, rename and delete
 * changes are then written to the audit service.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;
// Serwis pięter i stolików + projektowanie sali (plan zakodowany w istniejących polach)
public class FloorService : IFloorService
{
    /// <summary>
    /// Each public method creates and disposes its own context, so callers get detached entities
    /// back.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;

    // Siatka rozmieszczania nowych stolików + granica masowego generowania
    private const int PlacementColumns = 8;
    /// <summary>
    /// Grid cell size and margin used by PosX and PosY, in map units.
    /// </summary>
    private const double PlacementDx = 112, PlacementDy = 92, PlacementMargin = 16;
    /// <summary>
    /// Upper bound on how many numbers one AddTablesAsync range may span.
    /// </summary>
    private const int MaxBulk = 300;

    public FloorService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService)
    {
        _contextFactory = contextFactory;
        _auditService = auditService;
    }

    /// <summary>
    /// Index i fills rows left to right, eight cells per row; for i = 10 the column is 2 and the
    /// row is 1, giving x = 16 + 2*112 = 240 and y = 16 + 1*92 = 108.
    /// </summary>
    private static double PosX(int i) => PlacementMargin + (i % PlacementColumns) * PlacementDx;
    private static double PosY(int i) => PlacementMargin + (i / PlacementColumns) * PlacementDy;

    // Sortowanie "naturalne": liczby rosnąco (1, 2, 10), nie leksykograficznie (1, 10, 2)
    private static IEnumerable<DiningTable> OrderNatural(IEnumerable<DiningTable> tables) =>
        tables.OrderBy(t => !int.TryParse(t.Name, out _))
            .ThenBy(t => int.TryParse(t.Name, out var n) ? n : 0)
            .ThenBy(t => t.Name, StringComparer.CurrentCultureIgnoreCase);

    public async Task<List<Floor>> GetAllAsync()
    {
        await using var ctx = await _contextFactory.CreateDbContextAsync();
        // The filtered Include leaves only live tables in each floor's Tables collection.
        var floors = await ctx.Floors.AsNoTracking()
            .Include(f => f.Tables.Where(t => !t.IsDeleted))
            .Where(f => !f.IsDeleted)
            .OrderBy(f => f.DisplayOrder).ThenBy(f => f.Id)
            .ToListAsync();
        // Natural order is applied in memory after loading; names "10", "2", "A" come out as "2",
        // "10", "A".
        foreach (var f in floors)
            f.Tables = OrderNatural(f.Tables).ToList();
        return floors;
    }

    public async Task<Floor> SaveFloorAsync(Floor floor)
    {
        // A null or whitespace-only name trims to empty and is rejected.
        var name = floor.Name?.Trim() ?? string.Empty;
        if (name.Length == 0)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException(UserErrors.DisplayEmptyName), UserErrors.FloorNameRequired);

        await using var ctx = await _contextFactory.CreateDbContextAsync();
        // Duplicate check covers live floors only and skips the floor's own row, so renaming a
        // floor to its current name is allowed.
        if (await ctx.Floors.AnyAsync(f => !f.IsDeleted && f.Id != floor.Id && f.Name == name))
            throw UserErrors.WithText<ArgumentException>(new ArgumentException($"Floor '{name}' already exists."), UserErrors.FloorNameDuplicate, name);

        // Id 0 marks a new floor; any other Id is treated as a rename.
        if (floor.Id == 0)
        {
            var newFloor = new Floor { Name = name };
            // The maximum is taken over all floors, deleted ones included; with no rows MaxAsync
            // returns null, so the first floor gets order 1.
            newFloor.DisplayOrder = (await ctx.Floors.MaxAsync(f => (int?)f.DisplayOrder) ?? 0) + 1;
            newFloor.CreatedAt = DateTime.UtcNow;
            // Only the trimmed name is copied from the input; other fields on the passed floor are
            // ignored.
            floor = newFloor;
            ctx.Floors.Add(floor);
            await ctx.SaveChangesAsync();
            // Logged after SaveChanges so the audit entry carries the Id assigned on insert.
            await _auditService.LogAsync(AuditActionType.FloorCreated, "Floor", floor.Id.ToString(), $"Created floor '{name}'.");
        }
        else
        {
            var entity = await ctx.Floors.FirstOrDefaultAsync(f => f.Id == floor.Id && !f.IsDeleted)
                ?? throw UserErrors.WithText<ArgumentException>(new ArgumentException("Floor not found."), UserErrors.FloorNotFound);
            // An update changes only the name; DisplayOrder and map size stay as stored.
            entity.Name = name;
            await ctx.SaveChangesAsync();
            await _auditService.LogAsync(AuditActionType.FloorUpdated, "Floor", entity.Id.ToString(), $"Renamed floor to '{name}'.");
            floor = entity;
        }
        return floor;
    }

    public async Task DeleteFloorAsync(int id)
    {
        await using var ctx = await _contextFactory.CreateDbContextAsync();
        // Tables are loaded without a deleted filter, and every one of them is flagged deleted
        // with the floor.
        var floor = await ctx.Floors.Include(f => f.Tables).FirstOrDefaultAsync(f => f.Id == id && !f.IsDeleted);
        // An unknown or already deleted floor is a silent no-op with no audit entry.
        if (floor is null) return;
        floor.IsDeleted = true;
        foreach (var t in floor.Tables) t.IsDeleted = true;
        await ctx.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.FloorDeleted, "Floor", id.ToString(), $"Deleted floor '{floor.Name}'.");
    }

    // Nowa kolejność pięter (DisplayOrder według podanej listy)
    public async Task ReorderFloorsAsync(IReadOnlyList<int> orderedFloorIds)
    {
        await using var ctx = await _contextFactory.CreateDbContextAsync();
        // A floor's new order is its list position plus one. Ids not in the list or not live are
        // skipped, and omitted floors keep their old DisplayOrder.
        var floors = await ctx.Floors.Where(f => !f.IsDeleted).ToListAsync();
        for (var i = 0; i < orderedFloorIds.Count; i++)
        {
            var floor = floors.FirstOrDefault(f => f.Id == orderedFloorIds[i]);
            if (floor is not null) floor.DisplayOrder = i + 1;
        }
        await ctx.SaveChangesAsync();
    }

    // Przesunięcie (drag) — zapis współrzędnych stolików
    public async Task SaveLayoutAsync(IReadOnlyList<DiningTable> tables)
    {
        // An empty list returns before any database work.
        if (tables.Count == 0) return;
        await using var ctx = await _contextFactory.CreateDbContextAsync();
        var ids = tables.Select(t => t.Id).ToList();
        // Incoming ids that are missing or deleted are ignored without error.
        var entities = await ctx.DiningTables.Where(t => !t.IsDeleted && ids.Contains(t.Id)).ToListAsync();
        foreach (var e in entities)
        {
            // If an id appears twice in the input, the first occurrence wins.
            var incoming = tables.First(t => t.Id == e.Id);
            // Negative coordinates are clamped to 0; there is no upper bound against the map size.
            e.PosX = Math.Max(0, incoming.PosX);
            e.PosY = Math.Max(0, incoming.PosY);
        }
        await ctx.SaveChangesAsync();
    }

    // Rozmiar planu sali pietra (manualna edycja; przesuniecie mapy)
    public async Task SaveMapSizeAsync(int floorId, double width, double height)
    {
        // Sizes outside 100..10000 in either dimension are dropped silently, e.g. a width of 50
        // saves nothing.
        if (width < 100 || height < 100 || width > 10000 || height > 10000) return;
        await using var ctx = await _contextFactory.CreateDbContextAsync();
        var floor = await ctx.Floors.FirstOrDefaultAsync(f => f.Id == floorId && !f.IsDeleted);
        if (floor is null) return;
        // Stored as whole numbers, so 640.6 becomes 641.
        floor.MapWidth = Math.Round(width);
        floor.MapHeight = Math.Round(height);
        await ctx.SaveChangesAsync();
    }

    // Masowe generowanie stolików: zakres liczb {from..to}, pominięcie istniejących nazw
    public async Task<List<DiningTable>> AddTablesAsync(int floorId, int from, int to)
    {
        if (from < 1 || to < from)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException(UserErrors.BulkRangeInvalid), UserErrors.BulkRangeInvalid);
        // The range is inclusive: 1..300 is allowed, 1..301 counts 301 and is rejected.
        if (to - from + 1 > MaxBulk)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException($"Range too large (max {MaxBulk})."), UserErrors.BulkRangeTooLarge, MaxBulk);
        await using var ctx = await _contextFactory.CreateDbContextAsync();
        var floor = await ctx.Floors.FirstOrDefaultAsync(f => f.Id == floorId && !f.IsDeleted)
            ?? throw UserErrors.WithText<ArgumentException>(new ArgumentException("Floor not found."), UserErrors.FloorNotFound);

        // Pominąć nazwy już istniejące (na wszystkich piętrach, bez czyszczenia)
        var existingNames = await ctx.DiningTables.Where(t => !t.IsDeleted).Select(t => t.Name).ToListAsync();
        var taken = existingNames.ToHashSet(StringComparer.CurrentCultureIgnoreCase);
        // Starting at the floor's live table count puts new tables after existing grid slots; with
        // 5 tables the first new one lands at index 5.
        var placeIndex = await ctx.DiningTables.CountAsync(t => t.FloorId == floorId && !t.IsDeleted);

        var created = new List<DiningTable>();
        for (var n = from; n <= to; n++)
        {
            var name = n.ToString();
            // HashSet.Add returns false for a taken name. A skipped number does not advance
            // placeIndex, so no grid gap is left.
            if (!taken.Add(name)) continue; // już istnieje — pomijamy
            var table = new DiningTable
            {
                FloorId = floor.Id,
                Name = name,
                PosX = PosX(placeIndex),
                PosY = PosY(placeIndex),
                CreatedAt = DateTime.UtcNow
            };
            ctx.DiningTables.Add(table);
            created.Add(table);
            placeIndex++;
        }
        // All new tables are inserted in one SaveChanges.
        await ctx.SaveChangesAsync();
        // No audit entry is written when every number was already taken.
        if (created.Count > 0)
            await _auditService.LogAsync(AuditActionType.FloorCreated, "Floor", floorId.ToString(),
                $"Bulk added {created.Count} tables ({from}..{to}) on floor '{floor.Name}'.");
        // Returns only the tables actually created, possibly an empty list.
        return created;
    }

    public async Task<DiningTable> SaveTableAsync(DiningTable table)
    {
        var name = table.Name?.Trim() ?? string.Empty;
        if (name.Length == 0)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException(UserErrors.DisplayEmptyName), UserErrors.TableNameRequired);

        await using var ctx = await _contextFactory.CreateDbContextAsync();
        // Like floors, names are unique among live tables across all floors, excluding the table
        // itself.
        if (await ctx.DiningTables.AnyAsync(t => !t.IsDeleted && t.Id != table.Id && t.Name == name))
            throw UserErrors.WithText<ArgumentException>(new ArgumentException($"Table '{name}' already exists."), UserErrors.TableNameDuplicate, name);

        if (table.Id == 0)
        {
            // Checked only on create; a rename never looks at the floor.
            if (!await ctx.Floors.AnyAsync(f => f.Id == table.FloorId && !f.IsDeleted))
                throw UserErrors.WithText<ArgumentException>(new ArgumentException("Floor not found."), UserErrors.FloorNotFound);
            // The live table count picks the next free grid slot, as in AddTablesAsync.
            var existing = await ctx.DiningTables.CountAsync(t => t.FloorId == table.FloorId && !t.IsDeleted);
            table = new DiningTable
            {
                FloorId = table.FloorId,
                Name = name,
                PosX = PosX(existing),
                PosY = PosY(existing),
                CreatedAt = DateTime.UtcNow
            };
            ctx.DiningTables.Add(table);
            await ctx.SaveChangesAsync();
            // Table events are logged under the "Floor" entity type with floor action types, keyed
            // by the table's Id.
            await _auditService.LogAsync(AuditActionType.FloorCreated, "Floor", table.Id.ToString(), $"Created table '{name}'.");
        }
        else
        {
            var entity = await ctx.DiningTables.FirstOrDefaultAsync(t => t.Id == table.Id && !t.IsDeleted)
                ?? throw UserErrors.WithText<ArgumentException>(new ArgumentException("Table not found."), UserErrors.TableNotFound);
            // Only the name is updated; FloorId and position from the input are ignored.
            entity.Name = name;
            await ctx.SaveChangesAsync();
            await _auditService.LogAsync(AuditActionType.FloorUpdated, "Floor", entity.Id.ToString(), $"Renamed table to '{name}'.");
            table = entity;
        }
        return table;
    }

    public async Task DeleteTableAsync(int id)
    {
        await using var ctx = await _contextFactory.CreateDbContextAsync();
        var table = await ctx.DiningTables.FirstOrDefaultAsync(t => t.Id == id && !t.IsDeleted);
        // Missing or already deleted tables return without an audit entry.
        if (table is null) return;
        table.IsDeleted = true;
        await ctx.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.FloorDeleted, "Floor", id.ToString(), $"Deleted table '{table.Name}'.");
    }
}
