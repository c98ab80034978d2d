using System.Collections.Generic;
using System.Threading.Tasks;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IFloorService
{
    Task<List<Floor>> GetAllAsync();
    Task<Floor> SaveFloorAsync(Floor floor);
    Task DeleteFloorAsync(int id);
    /// <summary>
    /// Adds dining tables to one floor for the numbers from through to.
    /// </summary>
    Task<List<DiningTable>> AddTablesAsync(int floorId, int from, int to);
    Task<DiningTable> SaveTableAsync(DiningTable table);
    Task DeleteTableAsync(int id);
    /// <summary>Persist the current on-screen table layout.</summary>
    Task SaveLayoutAsync(IReadOnlyList<DiningTable> tables);

    /// <summary>Persist one floor's own map dimensions.</summary>
    Task SaveMapSizeAsync(int floorId, double width, double height);

    /// <summary>Persist the order of the floors.</summary>
    Task ReorderFloorsAsync(IReadOnlyList<int> orderedFloorIds);
}
