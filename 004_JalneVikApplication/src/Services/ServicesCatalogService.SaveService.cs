/*
 * Validates and saves a service item, inserting it when its Id is zero and otherwise updating the
 * stored, non-deleted record. Input checks run before any database work, then a name-uniqueness
 * query. After that, the scalar fields and the resource list are copied onto the entity.
 * SyncOptionsAsync runs before one SaveChangesAsync commits everything, and the audit entry is
 * written only after that save.
 */
using Microsoft.EntityFrameworkCore;

using JalneVik.Application.Numerics;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServicesCatalogService
{
  public async Task<ServiceItem> SaveServiceAsync(ServiceItem item)
  {
    // Inputs validation
    Guard.AgainstNull(_sessionService, "Service");
    var name = NormalizeName(item.Name, AppErrors.ServiceNameCannotBeEmpty);
    if (item.Price < 0) throw UserErrors.WithText(new ArgumentException(AppErrors.NegativePrice.Strip()), AppErrors.NegativePrice);
    if (item.Price > 10_000_000m) throw UserErrors.WithText(new ArgumentException(AppErrors.PriceMaxExceeded.Strip()), AppErrors.PriceMaxExceeded);
    if (item.DurationMinutes is > 52560000) throw UserErrors.WithText(new ArgumentException(AppErrors.DurationExceeded.Strip()), AppErrors.DurationExceeded);
    if (item.DurationMinutes is < 0) throw UserErrors.WithText(new ArgumentException(AppErrors.DurationNegative.Strip()), AppErrors.DurationNegative);

    ValidateCommission(item.CommissionType, item.CommissionValue);

    foreach (var r in item.Resources)
    {
      if (r.Quantity <= 0)
        throw UserErrors.WithText(new ArgumentException(AppErrors.ResourceQuantityInvalid.Strip()), AppErrors.ResourceQuantityInvalid);
    }

    // Each product may appear only once: ProductIds [3, 3] give one distinct value against a count
    // of two, so the call fails.
    if (item.Resources.Select(r => r.ProductId).Distinct().Count() != item.Resources.Count)
      throw UserErrors.WithText(new ArgumentException(AppErrors.DuplicatedResource.Strip()), AppErrors.DuplicatedResource);

    using var context = await _contextFactory.CreateDbContextAsync();
    // Other live services may not share the name; excluding the item's own Id lets an update keep
    // its name, while a new item (Id 0) is compared with every live service.
    if (await context.ServiceItems.AnyAsync(x => x.Id != item.Id && !x.IsDeleted && x.Name == name)) 
      throw UserErrors.WithText(new ArgumentException($"{AppErrors.ServiceWithSameName.Strip()}{name}{AppErrors.AlreadyExists.Strip()}"), AppErrors.ServiceWithSameName, name);
    
    ServiceItem entity;
    if (item.Id == 0)
    {
      entity = new ServiceItem { CreatedAt = DateTime.UtcNow };
      context.ServiceItems.Add(entity);
    }
    else
    {
      // Resources and options with their parts are loaded so the resource diffing below works on
      // tracked children.
      entity = await context.ServiceItems
        .Include(x => x.Resources)
        .Include(x => x.Options).ThenInclude(o => o.Parts)
        .FirstOrDefaultAsync(x => x.Id == item.Id && !x.IsDeleted)
        ?? throw UserErrors.WithText(new ArgumentException(AppErrors.ServiceDoesNotExist.Strip()), AppErrors.ServiceDoesNotExist);
    }

    entity.Name = name!;
    entity.CategoryId = item.CategoryId;
    entity.Price = item.Price;
    entity.DurationMinutes = item.DurationMinutes;
    entity.CommissionType = item.CommissionType;
    // A commission value is stored only when a type is set; CommissionType.None stores 0.
    entity.CommissionValue = item.CommissionType == CommissionType.None ? 0m : item.CommissionValue;
    entity.IsActive = item.IsActive;

    var productIds = item.Resources.Select(r => r.ProductId).ToList();
    // Because duplicates were rejected above, the count matches only when every ProductId exists:
    // ids [2, 9] with only 2 stored give 1 ≠ 2 and fail.
    var productsCount = await context.Products.CountAsync(x => productIds.Contains(x.Id));

    if (productsCount != productIds.Count)
      throw UserErrors.WithText(new ArgumentException(AppErrors.ResourceDoesNotExist.Strip()), AppErrors.ResourceDoesNotExist);

    var incomingResourceIds = new HashSet<int>();
    foreach (var incoming in item.Resources)
    {
      // An incoming resource matches a stored one by nonzero Id, or an unsaved one (Id 0) by
      // ProductId; otherwise a new row is added.
      var existing = entity.Resources.FirstOrDefault(r => r.Id == incoming.Id && r.Id != 0
        || (r.Id == 0 && r.ProductId == incoming.ProductId));

      if (existing is null)
      {
        existing = new ServiceResource { ProductId = incoming.ProductId };
        entity.Resources.Add(existing);
      }

      existing.Quantity = incoming.Quantity;
      // Only persisted Ids are recorded, because rows added here still have Id 0 and must survive
      // the removal pass.
      if (existing.Id != 0) incomingResourceIds.Add(existing.Id);
    }

    // Stored rows the input no longer lists are deleted; ToList copies them first, so removing
    // does not disturb the enumeration.
    foreach (var removed in entity.Resources.Where(r => r.Id != 0 && !incomingResourceIds.Contains(r.Id)).ToList())
    {
      context.ServiceResources.Remove(removed);
    }

    await SyncOptionsAsync(context, entity, item);
    await context.SaveChangesAsync();

    // The input's Id picks created or updated, because entity.Id has already been assigned by the
    // save.
    await _audit.LogAsync(
      item.Id == 0 ? AuditActionType.ServiceCreated : AuditActionType.ServiceUpdated,
      AppAreas.Catalog,
      entity.Id.ToString(),
      $"{AppAuditMessages.ServiceRecord}{entity.Name}{AppAuditMessages.RecordSuffix}"
    );

    return entity;
  }
}
