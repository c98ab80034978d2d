/*
 * Keeps charge type records in the database through Entity Framework Core, covering listing,
 * lookup by id, creation, editing and soft deletion. Each public method opens its own short-lived
 * context from the injected factory, so no tracked state carries over between calls. Create and
 * update both trim the name and run the shared validation before touching the database, and both
 * reject a name already held by a non-deleted record. Every write saves first and only then calls
 * the audit service, so the entry carries the stored Id and is never written if saving throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Implementation of chargeType operations.
/// </summary>
public class ChargeTypeService : IChargeTypeService
{
    /// <summary>
    /// Each method creates a context from this factory and disposes it when it returns.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChargeTypeService"/> class.
    /// </summary>
    public ChargeTypeService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService)
    {
        _contextFactory = contextFactory;
        _auditService = auditService;
    }

    /// <summary>
    /// Gets the all async.
    /// </summary>
    /// <param name="includeInactive">The include inactive value.</param>
    /// <returns>A task containing the all async result.</returns>
    public async Task<List<ChargeType>> GetAllAsync(bool includeInactive = false)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // Soft-deleted rows are always left out, and inactive rows come back only when
        // includeInactive is true; Id breaks ties between equal DisplayOrder values so the order
        // is stable.
        return await context.ChargeTypes
            .AsNoTracking()
            .Where(c => !c.IsDeleted && (includeInactive || c.IsActive))
            .OrderBy(c => c.DisplayOrder)
            .ThenBy(c => c.Id)
            .ToListAsync();
    }

    /// <summary>
    /// Gets the by id async.
    /// </summary>
    /// <param name="id">The id value.</param>
    /// <returns>A task containing the by id async result.</returns>
    public async Task<ChargeType?> GetByIdAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        return await context.ChargeTypes
            .AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == id && !c.IsDeleted);
    }

    /// <summary>
    /// Changes its argument: with Mode None any Value the caller sent is replaced by 0. With any
    /// other mode Value must not be negative, and a percentage may be at most 100, so 100 passes
    /// and 100.5 throws.
    /// </summary>
    private static void ValidateChargeType(ChargeType chargeType)
    {
        if (string.IsNullOrWhiteSpace(chargeType.Name))
        {
            throw new ArgumentException(AppStrings.Charges_NameRequired);
        }

        if (chargeType.Mode == ChargeAmountMode.None)
        {
            chargeType.Value = 0m;
        }

        if (chargeType.Mode != ChargeAmountMode.None)
        {
            if (chargeType.Value < 0m)
            {
                throw new ArgumentException(AppStrings.Charges_ValueCannotBeNegative);
            }

            if (chargeType.Mode == ChargeAmountMode.Percentage && chargeType.Value > 100m)
            {
                throw new ArgumentException(AppStrings.Charges_PercentageCannotExceed100);
            }
        }
    }

    /// <summary>
    /// Creates the async.
    /// </summary>
    /// <param name="chargeType">The chargeType value.</param>
    /// <returns>A task containing the async result.</returns>
    public async Task<ChargeType> CreateAsync(ChargeType chargeType)
    {
        // Trimming before validation makes a whitespace-only name empty so it fails the name
        // check; a null name also becomes empty.
        chargeType.Name = chargeType.Name?.Trim() ?? string.Empty;
        ValidateChargeType(chargeType);

        await using var context = await _contextFactory.CreateDbContextAsync();
        var exists = await context.ChargeTypes
            .AnyAsync(c => !c.IsDeleted && c.Name == chargeType.Name);
        if (exists)
        {
            throw new ArgumentException($"{AppStrings.Charges_NameExists}{chargeType.Name}{AppStrings.Common_ExistsSuffix}");
        }

        // Resetting Id to 0 makes the database assign the key, whatever id the caller passed.
        chargeType.Id = 0;
        chargeType.IsDeleted = false;
        chargeType.CreatedAt = DateTime.UtcNow;
        // Takes the highest DisplayOrder over all rows, deleted ones included, plus one: a highest
        // value of 4 gives 5, and an empty table gives null, then 0, then 1.
        chargeType.DisplayOrder = (await context.ChargeTypes.MaxAsync(c => (int?)c.DisplayOrder) ?? 0) + 1;
        context.ChargeTypes.Add(chargeType);
        await context.SaveChangesAsync();

        await _auditService.LogAsync(
            AuditActionType.ChargeCreated,
            AppStrings.Entity_ChargeType,
            chargeType.Id.ToString(),
            $"{AppStrings.Charges_CreatedPrefix}{chargeType.Name}{AppStrings.Charges_CreatedSuffix}");

        return chargeType;
    }

    /// <summary>
    /// Updates the async.
    /// </summary>
    /// <param name="chargeType">The chargeType value.</param>
    /// <returns>A task containing the async result.</returns>
    public async Task<ChargeType?> UpdateAsync(ChargeType chargeType)
    {
        chargeType.Name = chargeType.Name?.Trim() ?? string.Empty;
        ValidateChargeType(chargeType);

        await using var context = await _contextFactory.CreateDbContextAsync();
        // Loaded with tracking, unlike the read methods, so the property copies below are written
        // by SaveChangesAsync.
        var existing = await context.ChargeTypes
            .FirstOrDefaultAsync(c => c.Id == chargeType.Id && !c.IsDeleted);
        if (existing == null)
        {
            throw new ArgumentException(AppStrings.Charges_NotFound);
        }

        // Leaving out the record's own Id lets an update keep its current name without counting as
        // a duplicate.
        var duplicate = await context.ChargeTypes
            .AnyAsync(c => !c.IsDeleted && c.Id != chargeType.Id && c.Name == chargeType.Name);
        if (duplicate)
        {
            throw new ArgumentException($"{AppStrings.Charges_NameExists}{chargeType.Name}{AppStrings.Common_ExistsSuffix}");
        }

        // Only these five fields are copied; DisplayOrder, CreatedAt and IsDeleted keep their
        // stored values.
        existing.Name = chargeType.Name;
        existing.Mode = chargeType.Mode;
        existing.Value = chargeType.Value;
        existing.ProfitEffect = chargeType.ProfitEffect;
        existing.IsActive = chargeType.IsActive;

        await context.SaveChangesAsync();

        await _auditService.LogAsync(
            AuditActionType.ChargeUpdated,
            AppStrings.Entity_ChargeType,
            existing.Id.ToString(),
            $"{AppStrings.Charges_UpdatedPrefix}{existing.Name}{AppStrings.Charges_UpdatedSuffix}");

        // Returns the stored entity, not the argument; every failing case above throws rather than
        // returning null.
        return existing;
    }

    /// <summary>
    /// Deletes the async.
    /// </summary>
    /// <param name="id">The id value.</param>
    /// <returns>A task containing the async result.</returns>
    public async Task DeleteAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // An unknown or already deleted id returns quietly, with nothing saved and no audit entry.
        var entity = await context.ChargeTypes.FirstOrDefaultAsync(c => c.Id == id && !c.IsDeleted);
        if (entity == null)
        {
            return;
        }

        // The row stays in the table, and because the duplicate checks skip deleted rows its name
        // can be used again.
        entity.IsDeleted = true;
        await context.SaveChangesAsync();

        await _auditService.LogAsync(
            AuditActionType.ChargeDeleted,
            AppStrings.Entity_ChargeType,
            id.ToString(),
            $"{AppStrings.Charges_DeletedPrefix}{entity.Name}{AppStrings.Charges_DeletedSuffix}");
    }
}
