/*
 * Declares create, read, update and delete operations for stations; GetByIdAsync's nullable result
 * allows null for an unknown id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IStationService
{
    Task<List<Station>> GetAllAsync(bool includeInactive = false);
    Task<Station?> GetByIdAsync(int id);
    Task<Station> CreateAsync(Station station);
    Task<Station> UpdateAsync(Station station);
    Task DeleteAsync(int id);
}
