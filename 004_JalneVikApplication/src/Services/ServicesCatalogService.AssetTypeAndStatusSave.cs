/*
 * Validates and saves asset types with their custom fields, and service order statuses, through a
 * fresh database context per call. Each save method trims the name, rejects a duplicate name among
 * non-deleted rows, and then either adds a new row, when Id is 0, or loads the existing
 * non-deleted row and updates it. Each method saves before writing an audit entry so that a new
 * row's Id is known. For asset types, incoming fields are matched to stored fields by Id. Stored
 * fields left out of the request are either deactivated or removed.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServicesCatalogService : IServicesCatalogService
{
    public async Task<AssetType> SaveAssetTypeAsync(AssetType assetType)
    {
        ArgumentNullException.ThrowIfNull(assetType);

        var trimmedName = assetType.Name.Trim();
        var fieldNames = assetType.Fields
            .Select(field => field.Name.Trim())
            .ToList();

        if (fieldNames.Any(fieldName => string.IsNullOrWhiteSpace(fieldName)))
        {
            throw new ArgumentException("Todos los campos personalizados deben tener nombre.").WithText("Campo obligatorio.");
        }

        // Duplicates are compared case-insensitively after trimming. For example, "Serie" and "
        // serie" give 1 distinct name for 2 fields, so the save is rejected.
        if (fieldNames.Select(fieldName => fieldName.ToLowerInvariant()).Distinct().Count() != fieldNames.Count)
        {
            throw new ArgumentException("No puede haber campos personalizados repetidos en el mismo tipo de equipo.").WithText("Campo repetido.");
        }

        foreach (var field in assetType.Fields)
        {
            if (field.FieldType != AssetFieldType.Choice)
            {
                continue;
            }

            // Only Choice fields need options. A Choice field whose options parse to an empty list
            // is rejected before any database work starts.
            if (ParseOptions(field.Options).Count == 0)
            {
                throw new ArgumentException($"El campo tipo lista '{field.Name}' debe tener al menos una opcion.")
                    .WithText($"Campo '{field.Name}' sin opciones.", field.Name);
            }
        }

        // The context comes from the factory for this call only and is disposed when the method
        // returns.
        await using var dbContext = await dbContextFactory.CreateDbContextAsync();
        var nameExists = await dbContext.AssetTypes
            .AnyAsync(existingType => !existingType.IsDeleted
                && existingType.Id != assetType.Id
                && existingType.Name == trimmedName);
        if (nameExists)
        {
            throw new ArgumentException($"Ya existe el tipo de equipo '{trimmedName}'.")
                .WithText("Ya existe un tipo de equipo con ese nombre.", trimmedName);
        }

        AssetType trackedAssetType;

        // An Id of 0 marks a new type. Its SortOrder is one past the current maximum across all
        // rows, deleted ones included. A maximum of 4 gives 5, and an empty table gives null, then
        // 0 + 1 = 1.
        if (assetType.Id == 0)
        {
            trackedAssetType = new AssetType
            {
                CreatedAt = DateTime.UtcNow,
                SortOrder = (await dbContext.AssetTypes.MaxAsync(existingType => (int?)existingType.SortOrder) ?? 0) + 1
            };
            dbContext.AssetTypes.Add(trackedAssetType);
        }
        else
        {
            // Fields are loaded with the type so that incoming fields can be matched to them and
            // omitted ones found below.
            trackedAssetType = await dbContext.AssetTypes
                .Include(existingType => existingType.Fields)
                .FirstOrDefaultAsync(existingType => existingType.Id == assetType.Id && !existingType.IsDeleted);

            if (trackedAssetType is null)
            {
                throw new ArgumentException("El tipo de equipo no existe o ya fue eliminado.").WithText("Tipo de equipo no encontrado.");
            }
        }

        trackedAssetType.Name = trimmedName;
        trackedAssetType.IsActive = assetType.IsActive;

        var sortOrder = 0;
        var incomingFieldIds = new HashSet<int>();

        // Field SortOrder follows the order of the incoming list, starting at 1.
        foreach (var field in assetType.Fields)
        {
            sortOrder++;

            // An incoming Id that matches no stored field of this type is treated as a new field.
            var trackedField = field.Id == 0
                ? null
                : trackedAssetType.Fields.FirstOrDefault(existingField => existingField.Id == field.Id);

            if (trackedField is null)
            {
                trackedField = new AssetField();
                trackedAssetType.Fields.Add(trackedField);
            }

            trackedField.Name = field.Name.Trim();
            trackedField.FieldType = field.FieldType;
            trackedField.Options = field.FieldType == AssetFieldType.Choice
                ? string.Join(Environment.NewLine, ParseOptions(field.Options))
                : null;
            trackedField.IsRequired = field.IsRequired;
            trackedField.SortOrder = sortOrder;
            trackedField.IsActive = field.IsActive;
            trackedField.IsDeleted = false;

            // New fields keep Id 0 until SaveChanges, so only stored fields are recorded here. The
            // removal pass then skips the new fields by their Id of 0.
            if (trackedField.Id != 0)
            {
                incomingFieldIds.Add(trackedField.Id);
            }
        }

        // ToList copies the matches first, so removing from the context does not change the
        // sequence being looped over.
        foreach (var removedField in trackedAssetType.Fields
                     .Where(existingField => existingField.Id != 0 && !incomingFieldIds.Contains(existingField.Id))
                     .ToList())
        {
            // A field that already holds recorded order values is only deactivated, so those
            // values keep their field. A field with no values is deleted outright.
            var hasRecordedValues = await dbContext.ServiceOrderAssetValues.AnyAsync(existingValue => existingValue.AssetFieldId == removedField.Id);
            if (hasRecordedValues)
            {
                removedField.IsActive = false;
                removedField.IsDeleted = false;
            }
            else
            {
                dbContext.AssetFields.Remove(removedField);
            }
        }

        await dbContext.SaveChangesAsync();
        // The incoming Id still tells whether this was an add, because the tracked entity now
        // carries the Id generated by the save.
        await auditService.LogAsync(
            assetType.Id == 0 ? AuditActionType.CatalogTypeAdded : AuditActionType.CatalogTypeUpdated,
            "AssetType",
            trackedAssetType.Id.ToString(),
            $"Tipo de equipo '{trackedAssetType.Name}' guardado.");
        // Fields are reordered by SortOrder so the caller receives them in the saved order.
        trackedAssetType.Fields = trackedAssetType.Fields.OrderBy(field => field.SortOrder).ToList();
        return trackedAssetType;
    }

    /// <summary>
    /// Follows the same add-or-update flow as asset types, but with no child rows and no field
    /// checks.
    /// </summary>
    public async Task<ServiceOrderStatus> SaveServiceOrderStatusAsync(ServiceOrderStatus status)
    {
        ArgumentNullException.ThrowIfNull(status);

        var trimmedName = status.Name.Trim();

        await using var dbContext = await dbContextFactory.CreateDbContextAsync();
        var exists = await dbContext.ServiceOrderStatuses
            .AnyAsync(existingStatus => !existingStatus.IsDeleted
                && existingStatus.Id != status.Id
                && existingStatus.Name == trimmedName);
        if (exists)
        {
            throw new ArgumentException($"Ya existe el estado '{trimmedName}'.")
                .WithText("Ya existe un estado de servicio con ese nombre.", trimmedName);
        }

        ServiceOrderStatus trackedStatus;

        if (status.Id == 0)
        {
            trackedStatus = new ServiceOrderStatus
            {
                CreatedAt = DateTime.UtcNow,
                SortOrder = (await dbContext.ServiceOrderStatuses.MaxAsync(existingStatus => (int?)existingStatus.SortOrder) ?? 0) + 1
            };
            dbContext.ServiceOrderStatuses.Add(trackedStatus);
        }
        else
        {
            trackedStatus = await dbContext.ServiceOrderStatuses
                .FirstOrDefaultAsync(existingStatus => existingStatus.Id == status.Id && !existingStatus.IsDeleted);

            if (trackedStatus is null)
            {
                throw new ArgumentException("El estado no existe o ya fue eliminado.").WithText("Estado no encontrado.");
            }
        }

        trackedStatus.Name = trimmedName;
        trackedStatus.IsActive = status.IsActive;

        await dbContext.SaveChangesAsync();
        // The action type is chosen from the incoming Id, as for asset types.
        await auditService.LogAsync(
            status.Id == 0 ? AuditActionType.ServiceOrderStatusCreated : AuditActionType.ServiceOrderStatusUpdated,
            "ServiceOrderStatus",
            trackedStatus.Id.ToString(),
            $"Estado '{trackedStatus.Name}' guardado.");
        return trackedStatus;
    }
}
