/*
 * Declares the charge-type catalog operations: listing (includeInactive defaults to false), lookup
 * by id that may return null, create, update and delete.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

/// <summary>Charge Type catalog CRUD.</summary>
public interface IChargeTypeService
{
    Task<List<ChargeType>> GetAllAsync(bool includeInactive = false);
    Task<ChargeType?> GetByIdAsync(int id);
    Task<ChargeType> CreateAsync(ChargeType chargeType);
    Task<ChargeType> UpdateAsync(ChargeType chargeType);
    Task DeleteAsync(int id);
}
