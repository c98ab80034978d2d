using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

/// <summary>
/// CRUD and layout operations for <see cref="Floor"/>s and their
/// <see cref="DiningTable"/>s.
/// </summary>
public interface IFloorService
{
    /// <summary>All floors, each with its tables.</summary>
    Task<List<Floor>> GetAllAsync();

    /// <summary>Inserts or updates the floor.</summary>
    Task<Floor> SaveFloorAsync(Floor floor);

    /// <summary>Deletes the floor.</summary>
    Task DeleteFloorAsync(int id);

    /// <summary>Persists each floor's position in <paramref name="orderedFloorIds"/>.</summary>
    Task ReorderFloorsAsync(IReadOnlyList<int> orderedFloorIds);

    /// <summary>
    /// Bulk-creates the contiguous table numbers <paramref name="from"/> through
    /// <paramref name="to"/> on the given floor. Returns the tables created.
    /// </summary>
    Task<List<DiningTable>> AddTablesAsync(int floorId, int from, int to);

    /// <summary>Inserts or updates the table.</summary>
    Task<DiningTable> SaveTableAsync(DiningTable table);

    /// <summary>Deletes the table.</summary>
    Task DeleteTableAsync(int id);

    /// <summary>Persists each table's on-map position.</summary>
    Task SaveLayoutAsync(IReadOnlyList<DiningTable> tables);

    /// <summary>
    /// Persists a floor's editable-map canvas dimensions after the manager resizes it, so the chosen size is
    /// remembered (each floor separately) the next time that floor is opened.
    /// </summary>
    Task SaveMapSizeAsync(int floorId, double width, double height);
}
