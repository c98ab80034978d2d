/*
 * Declares create, read, update and delete operations for the charge types that ChargeCalculator
 * prices.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces
{
    public interface IChargeTypeService
    {
        Task<List<ChargeType>> GetAllAsync(bool includeInactive = false);
        /// <summary>
        /// The nullable return lets a missing id yield null.
        /// </summary>
        Task<ChargeType?> GetByIdAsync(int id);
        Task<ChargeType> CreateAsync(ChargeType chargeType);
        Task<ChargeType> UpdateAsync(ChargeType chargeType);
        Task DeleteAsync(int id);
    }
}
