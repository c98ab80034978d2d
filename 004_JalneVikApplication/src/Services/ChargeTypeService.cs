/*
 * Keeps a catalogue of charge types, each stored with an amount mode, a value, a profit effect and
 * active and deleted flags. Every public method opens its own short-lived database context from
 * the factory and disposes it on return, so no tracked state is shared between calls and the reads
 * hand back detached entities. Create and update trim the name, validate the entry and check for a
 * duplicate name before saving. The audit entry is written only after the save succeeds. Deletion
 * only sets a flag, and every read filters flagged rows out.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    /// <summary>
    /// Manages configurable charge types.
    /// </summary>
    public class ChargeTypeService : IChargeTypeService
    {
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;

        public ChargeTypeService(
            IDbContextFactory<JalneVikDbContext> contextFactory,
            IAuditService auditService)
        {
            _contextFactory = contextFactory;
            _auditService = auditService;
        }

        public async Task<List<ChargeType>> GetAllAsync(bool includeInactive = false)
        {
            using var ctx = await _contextFactory.CreateDbContextAsync();

            // Soft-deleted rows are always excluded, and inactive rows are excluded unless
            // requested. Id breaks ties when two rows share a DisplayOrder, so the order stays
            // stable.
            var query = ctx.ChargeTypes
                .AsNoTracking()
                .Where(ct => !ct.IsDeleted && (includeInactive || ct.IsActive))
                .OrderBy(ct => ct.DisplayOrder)
                .ThenBy(ct => ct.Id);

            return await query.ToListAsync();
        }

        public async Task<ChargeType?> GetByIdAsync(int id)
        {
            using var ctx = await _contextFactory.CreateDbContextAsync();

            return await ctx.ChargeTypes
                .AsNoTracking()
                .FirstOrDefaultAsync(ct => ct.Id == id && !ct.IsDeleted);
        }

        /// <summary>
        /// Mutates the argument as well as checking it. In GrossProfit mode any supplied value is
        /// overwritten, so 7.5 becomes 0. Other modes need a value of 0 or more, and Percent also
        /// caps it at 100, so 150 throws.
        /// </summary>
        private static void ValidateChargeType(ChargeType ct)
        {
            if (string.IsNullOrWhiteSpace(ct.Name))
            {
                throw UserErrors.WithText(new ArgumentException("Name is required"), "Name is required", Array.Empty<object>());
            }

            if (ct.Mode != ChargeAmountMode.GrossProfit)
            {
                if (ct.Value < 0)
                {
                    throw UserErrors.WithText(new ArgumentException("Value cannot be negative"), "Value cannot be negative", Array.Empty<object>());
                }

                if (ct.Mode == ChargeAmountMode.Percent && ct.Value > 100)
                {
                    throw UserErrors.WithText(new ArgumentException("Percentage value cannot exceed 100"), "Percentage value cannot exceed 100", Array.Empty<object>());
                }
            }
            else
            {
                ct.Value = 0; // Normalised for GrossProfit mode
            }
        }

        public async Task<ChargeType> CreateAsync(ChargeType chargeType)
        {
            // Trimming before validation means a name of only spaces becomes empty and is rejected
            // as missing.
            chargeType.Name = chargeType.Name?.Trim() ?? string.Empty;
            ValidateChargeType(chargeType);

            using var ctx = await _contextFactory.CreateDbContextAsync();

            // Uniqueness counts only rows that aren't deleted, so a deleted entry's name can be
            // reused.
            var nameExists = await ctx.ChargeTypes
                .AnyAsync(ct => !ct.IsDeleted && ct.Name == chargeType.Name);
            if (nameExists)
            {
                throw UserErrors.WithText(new ArgumentException($"Charge type '{chargeType.Name}' already exists"), "Charge type '{0}' already exists", new object[] { chargeType.Name });
            }

            // The caller's Id and IsDeleted are overridden so the database assigns a new key and
            // the entry starts live.
            chargeType.Id = 0;
            chargeType.IsDeleted = false;
            chargeType.CreatedAt = DateTime.UtcNow;

            // The nullable cast makes an empty table give null and so order 1. The max also counts
            // deleted rows: with a highest order of 4, the new row gets 5.
            var maxOrder = await ctx.ChargeTypes
                .MaxAsync(ct => (int?)ct.DisplayOrder) ?? 0;
            chargeType.DisplayOrder = maxOrder + 1;

            ctx.ChargeTypes.Add(chargeType);
            await ctx.SaveChangesAsync();

            // Runs after SaveChangesAsync so the database-generated Id is available for the log.
            await _auditService.LogAsync(
                AuditActionType.Create,
                "ChargeType",
                chargeType.Id.ToString(),
                $"Created charge type: {chargeType.Name}");

            return chargeType;
        }

        public async Task<ChargeType> UpdateAsync(ChargeType chargeType)
        {
            chargeType.Name = chargeType.Name?.Trim() ?? string.Empty;
            ValidateChargeType(chargeType);

            using var ctx = await _contextFactory.CreateDbContextAsync();

            var entity = await ctx.ChargeTypes
                .FirstOrDefaultAsync(ct => ct.Id == chargeType.Id && !ct.IsDeleted);

            if (entity is null)
            {
                throw UserErrors.WithText(new ArgumentException("Charge type not found"), "Charge type not found", Array.Empty<object>());
            }

            // Excludes the row being edited, so saving an entry under its own name doesn't count
            // as a duplicate.
            var nameExists = await ctx.ChargeTypes
                .AnyAsync(ct => !ct.IsDeleted && ct.Id != chargeType.Id && ct.Name == chargeType.Name);
            if (nameExists)
            {
                throw UserErrors.WithText(new ArgumentException($"Charge type '{chargeType.Name}' already exists"), "Charge type '{0}' already exists", new object[] { chargeType.Name });
            }

            // Only these fields are copied. DisplayOrder, CreatedAt and IsDeleted keep their
            // stored values whatever the caller sends.
            entity.Name = chargeType.Name;
            entity.Mode = chargeType.Mode;
            entity.Value = chargeType.Value;
            entity.ProfitEffect = chargeType.ProfitEffect;
            entity.IsActive = chargeType.IsActive;
            await ctx.SaveChangesAsync();

            await _auditService.LogAsync(
                AuditActionType.Update,
                "ChargeType",
                entity.Id.ToString(),
                $"Updated charge type: {entity.Name}");

            // Returns the stored entity rather than the argument, so unchanged fields reflect the
            // database.
            return entity;
        }

        public async Task DeleteAsync(int id)
        {
            using var ctx = await _contextFactory.CreateDbContextAsync();

            var chargeType = await ctx.ChargeTypes
                .FirstOrDefaultAsync(ct => ct.Id == id && !ct.IsDeleted);

            // An unknown or already-deleted id does nothing and writes no audit entry.
            if (chargeType is not null)
            {
                chargeType.IsDeleted = true;
                await ctx.SaveChangesAsync();

                await _auditService.LogAsync(
                    AuditActionType.Delete,
                    "ChargeType",
                    id.ToString(),
                    $"Deleted charge type: {chargeType.Name}");
            }
        }
    }
}
