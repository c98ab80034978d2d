/*
 * Declares station create, read, update and delete; GetAllAsync's includeInactive flag defaults to
 * false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces
{
    public interface IStationService
    {
        Task<List<Station>> GetAllAsync(bool includeInactive = false);
        Task<Station?> GetByIdAsync(int id);
        Task<Station> CreateAsync(Station station);
        Task<Station> UpdateAsync(Station station);
        Task DeleteAsync(int id);
    }
}
