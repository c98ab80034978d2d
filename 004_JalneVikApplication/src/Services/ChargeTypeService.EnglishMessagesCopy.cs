/*
 * Manages charge types through Entity Framework Core, logging each successful create, update and
 * delete with the audit service. Reads use no-tracking queries and hide soft-deleted rows. Create
 * and update first trim the name and pass the entity through NormalizeAndValidate, then reject a
 * name already used by another non-deleted row. Every method opens its own context from the
 * factory and disposes it before returning, so no context is shared between calls.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public class ChargeTypeService : IChargeTypeService
{
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;

    public ChargeTypeService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService)
    {
        _contextFactory = contextFactory;
        _auditService = auditService;
    }

    /// <summary>
    /// Deleted rows are never returned, and inactive ones only when includeInactive is true.
    /// Ordering by Id after DisplayOrder keeps ties in a stable order.
    /// </summary>
    public async Task<List<ChargeType>> GetAllAsync(bool includeInactive = false)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.ChargeTypes.AsNoTracking()
            .Where(c => !c.IsDeleted && (includeInactive || c.IsActive))
            .OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id)
            .ToListAsync();
    }

    public async Task<ChargeType?> GetByIdAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.ChargeTypes.AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == id && !c.IsDeleted);
    }

    /// <summary>
    /// Automatic mode discards any supplied Value and sets it to 0. Other modes reject negatives,
    /// and Percentage also rejects anything above 100, so 100 passes but 100.5 throws.
    /// </summary>
    private static void NormalizeAndValidate(ChargeType chargeType)
    {
        if (string.IsNullOrWhiteSpace(chargeType.Name))
        {
            throw new ArgumentException("Charge type name is required.");
        }

        if (chargeType.Mode == ChargeAmountMode.Automatic)
        {
            chargeType.Value = 0m;
        }
        else
        {
            if (chargeType.Value < 0m)
            {
                throw new ArgumentException("Charge value cannot be negative.");
            }

            if (chargeType.Mode == ChargeAmountMode.Percentage && chargeType.Value > 100m)
            {
                throw new ArgumentException("Percentage charge value cannot exceed 100.");
            }
        }
    }

    public async Task<ChargeType> CreateAsync(ChargeType chargeType)
    {
        // Trimming comes before validation, so a null or whitespace-only name ends up empty and
        // fails the required-name check.
        chargeType.Name = chargeType.Name?.Trim() ?? string.Empty;
        NormalizeAndValidate(chargeType);
        using var context = await _contextFactory.CreateDbContextAsync();
        // Only non-deleted rows count, so the name of a soft-deleted charge type can be reused.
        var duplicate = await context.ChargeTypes.AnyAsync(c => !c.IsDeleted && c.Name == chargeType.Name);
        if (duplicate)
        {
            throw new ArgumentException($"Charge type '{chargeType.Name}' already exists.");
        }

        // Id is reset to 0 so the database assigns the key, whatever the caller sent.
        chargeType.Id = 0;
        chargeType.IsDeleted = false;
        chargeType.CreatedAt = DateTime.UtcNow;
        // The max covers deleted rows too. The int? cast turns an empty table into null, which
        // gives order 1; a current maximum of 4 gives 5.
        chargeType.DisplayOrder = (await context.ChargeTypes.MaxAsync(c => (int?)c.DisplayOrder) ?? 0) + 1;
        context.ChargeTypes.Add(chargeType);
        await context.SaveChangesAsync();
        // Logging runs after SaveChangesAsync so the generated Id is available.
        await _auditService.LogAsync(AuditActionType.ChargeTypeCreate, "ChargeType", chargeType.Id.ToString(), $"Charge type '{chargeType.Name}' created");
        return chargeType;
    }

    public async Task<ChargeType> UpdateAsync(ChargeType chargeType)
    {
        chargeType.Name = chargeType.Name?.Trim() ?? string.Empty;
        NormalizeAndValidate(chargeType);
        using var context = await _contextFactory.CreateDbContextAsync();
        // This query tracks the entity, so the property copies below are saved by
        // SaveChangesAsync.
        var existing = await context.ChargeTypes.FirstOrDefaultAsync(c => c.Id == chargeType.Id && !c.IsDeleted);
        if (existing == null)
        {
            throw new ArgumentException("Charge type not found.");
        }

        // Excluding the row's own Id lets an update keep its current name.
        var duplicate = await context.ChargeTypes.AnyAsync(c => !c.IsDeleted && c.Id != chargeType.Id && c.Name == chargeType.Name);
        if (duplicate)
        {
            throw new ArgumentException($"Charge type '{chargeType.Name}' already exists.");
        }

        // DisplayOrder, CreatedAt and IsDeleted are not copied and keep their stored values.
        existing.Name = chargeType.Name;
        existing.Mode = chargeType.Mode;
        existing.Value = chargeType.Value;
        existing.ProfitEffect = chargeType.ProfitEffect;
        existing.IsActive = chargeType.IsActive;
        await context.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.ChargeTypeUpdate, "ChargeType", existing.Id.ToString(), $"Charge type '{existing.Name}' updated");
        return existing;
    }

    /// <summary>
    /// This is a soft delete. An unknown or already deleted id is ignored without error or audit
    /// entry.
    /// </summary>
    public async Task DeleteAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        var chargeType = await context.ChargeTypes.FirstOrDefaultAsync(c => c.Id == id && !c.IsDeleted);
        if (chargeType != null)
        {
            chargeType.IsDeleted = true;
            await context.SaveChangesAsync();
            await _auditService.LogAsync(AuditActionType.ChargeTypeDelete, "ChargeType", id.ToString(), $"Charge type '{chargeType.Name}' deleted");
        }
    }
}
