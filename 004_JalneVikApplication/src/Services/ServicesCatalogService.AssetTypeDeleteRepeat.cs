/*
 * Validates a submitted service's options and parts, merges them into an already loaded target
 * service, and soft-deletes asset types. saveContents first checks all referenced products in one
 * count query. It then checks each option, updates the option matched by Id or appends a new one,
 * and matches parts by ProductId. Persisted parts and options that were not resubmitted are marked
 * for removal. It only stages changes on db, so the caller must save. DeleteAssetTypeAsync
 * soft-deletes an asset type, or hands off to deactivateAsync when service orders still reference
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServicesCatalogService : IServicesCatalogService
{
    // ─────────── saveContents helper ───────────

    private async Task saveContents(ServiceItem si, JalneVikDbContext db, ServiceItem target)
    {
        var optionNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // Distinct ids are compared with the count of matching products. Parts using products 5, 5
        // and 9 give [5, 9]; if only product 5 exists, the count is 1, not 2, so the method
        // throws. With no parts, both values are 0 and the check passes.
        var requestedProductIds = si.Options.SelectMany(o => o.Parts).Select(p => p.ProductId).Distinct().ToList();

        var existingCount = await db.Products.CountAsync(p => requestedProductIds.Contains(p.Id));

        if (existingCount != requestedProductIds.Count)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException($"Service contains option parts with invalid product IDs"), ErrorCode.ServicesCatalogService_InvalidProductIDs);

        var submittedOptionIds = new HashSet<int>(); // existing option Id-ləri

        int sortOrder = 0;

        foreach (var o in si.Options)
        {
            var name = (o.Name ?? string.Empty).Trim();

            if (name.Length == 0)
                throw UserErrors.WithText<ArgumentException>(new ArgumentException($"Service option name is required"), ErrorCode.ServicesCatalogService_OptionNameRequired);

            // Names are trimmed before this check, which ignores case, so "Oil" and " oil"
            // collide.
            if (!optionNames.Add(name))
                throw UserErrors.WithText<ArgumentException>(new ArgumentException($"Duplicate service option name within the same service: '{name}'"), ErrorCode.ServicesCatalogService_DuplicateOptionName, name);

            if (o.Price < 0m)
                throw UserErrors.WithText<ArgumentException>(new ArgumentException($"Service option price must be zero or positive"), ErrorCode.ServicesCatalogService_OptionPriceNegative);
            if (o.Price > 10_000_000m)
                throw UserErrors.WithText<ArgumentException>(new ArgumentException($"Service option price is too large"), ErrorCode.ServicesCatalogService_OptionPriceTooLarge);

            if (o.Parts.Any(p => p.Quantity < 1))
                throw UserErrors.WithText<ArgumentException>(new ArgumentException($"Service option part quantity must be at least 1"), ErrorCode.ServicesCatalogService_OptionPartQuantityBelowOne);
            // The duplicate check is required because parts are matched to existing ones by
            // ProductId below. Two parts with the same product would update one record.
            if (o.Parts.Select(p => p.ProductId).Distinct().Count() != o.Parts.Count)
                throw UserErrors.WithText<ArgumentException>(new ArgumentException($"Duplicate product in the same service option"), ErrorCode.ServicesCatalogService_DuplicateOptionPartProduct);

            // A nonzero Id that is not in target.Options falls through and is created as a new
            // option.
            var existingOption = o.Id != 0 ? target.Options.FirstOrDefault(x => x.Id == o.Id) : null;

            if (existingOption is null)
            {
                existingOption = new ServiceOption();
                target.Options.Add(existingOption);
            }

            // Tapılan option-dakı dəyərləri əvəz et:
            existingOption.Name = name;
            existingOption.Price = o.Price;
            // SortOrder follows submission order: three options get 0, 1 and 2.
            existingOption.SortOrder = sortOrder++;

            // New options still have Id 0, so they are not recorded here. The final sweep only
            // touches nonzero Ids, so new options are kept.
            if (existingOption.Id != 0)
                submittedOptionIds.Add(existingOption.Id);

            var submittedPartIds = new HashSet<int>();

            foreach (var p in o.Parts)
            {
                var existingPart = existingOption.Parts.FirstOrDefault(pp => pp.ProductId == p.ProductId);

                if (existingPart is null)
                {
                    existingPart = new ServiceOptionPart
                    {
                        ProductId = p.ProductId,
                    };

                    existingOption.Parts.Add(existingPart);
                }

                existingPart.Quantity = p.Quantity;

                // New parts have Id 0, so the removal sweep below skips them.
                if (existingPart.Id != 0)
                    submittedPartIds.Add(existingPart.Id);
            }

            // bilinmeyen part-ları remove edirik:
            foreach (var pp in existingOption.Parts
                .Where(pp => pp.Id != 0 && !submittedPartIds.Contains(pp.Id)).ToList())
            {
                db.ServiceOptionParts.Remove(pp);
            }
        }

        // bilinmeyen option-ları remove edirik:
        foreach (var ex in target.Options.Where(x => x.Id != 0 && !submittedOptionIds.Contains(x.Id)).ToList())
        {
            db.ServiceOptions.Remove(ex);
        }
    }

    public async Task<CatalogDeleteResult> DeleteAssetTypeAsync(int id)
    {
        Guard.NotNull(_currentUser, ErrorCode.ServicesCatalogService_CurrentUser);
        // The context is disposed when the method returns.
        await using var db = await _dbFactory.CreateDbContextAsync();

        var item = await db.AssetTypes.FirstOrDefaultAsync(x => x.Id == id && !x.IsDeleted);

        // Missing and already-deleted asset types both return Deleted, with no save and no audit
        // entry.
        if (item is null)
            return CatalogDeleteResult.Deleted; // idempotent

        // Bu növə bağlı xidmət orderi var
        var busy = await db.ServiceOrders
            .AnyAsync(sig => sig.AssetTypeId == id);

        // The soft-delete flag is passed as a callback, so deactivateAsync decides when it is
        // applied.
        if (busy)
            return await deactivateAsync(db, AuditEntities.AssetType, id, item.Name, () => item.IsDeleted = true);

        item.IsDeleted = true;
        await db.SaveChangesAsync();

        // The audit entry is written only after the save succeeds.
        await _auditLogService.LogAsync(AuditActionType.AssetTypeDeleted, AuditEntities.AssetType, id.ToString(), $"{DetailLabels.Name}={item.Name}");

        return CatalogDeleteResult.Deleted;
    }
}
