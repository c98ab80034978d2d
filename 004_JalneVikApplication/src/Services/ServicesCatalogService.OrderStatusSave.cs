/*
 * Creates or updates a service order status for users holding the catalog-manage permission. The
 * name and color are normalised first, and the name is checked against other non-deleted statuses.
 * Then a new row is added or the live row with that Id is loaded. Caller fields are copied onto
 * the row, it is saved, and the create or update is audited.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServicesCatalogService : IServicesCatalogService
{
    public async Task<ServiceOrderStatus> SaveOrderStatusAsync(ServiceOrderStatus status)
    {
        PermissionGuard.EnsurePermission(authService, localizer, PermissionKeys.ServicesCatalogManage);
        var name = TrimRequiredName(status.Name, StatusNameField);
        // Null or whitespace-only color falls back to the default.
        var requestedColor = (status.Color ?? "").Trim();
        var color = requestedColor.Length == 0
            ? FallbackStatusColor
            : requestedColor;
        using var context = await dbContextFactory.CreateDbContextAsync();
        // Reject dupes before writing. Exclude the row being edited (status.Id != 0 on
        // an update) so renaming yourself back to the same name doesn't self-conflict.
        var nameTaken = await context.ServiceOrderStatuses.AnyAsync(s =>
            !s.IsDeleted
            && s.Id != status.Id
            && s.Name == name);
        if (nameTaken)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException($"\"{name}\" nomli status allaqachon mavjud."),
                "UI_StatusDuplicateName", name);

        ServiceOrderStatus existing;
        if (status.Id == 0)
        {
            existing = new ServiceOrderStatus { CreatedAt = DateTime.UtcNow };
            // New statuses go after every existing row, deleted ones included: if the highest
            // SortOrder is 4 the new one gets 5; an empty table yields null, so 0+1 = 1.
            existing.SortOrder = (await context.ServiceOrderStatuses
                .MaxAsync(s => (int?)s.SortOrder) ?? 0) + 1;
            context.ServiceOrderStatuses.Add(existing);
        }
        else
        {
            existing = await context.ServiceOrderStatuses
                .FirstOrDefaultAsync(s => s.Id == status.Id && !s.IsDeleted)
                ?? throw UserErrors.WithText<ArgumentException>(new ArgumentException("Status topilmadi."),
                    "UI_StatusNotFound");
            // Only updates take the caller's SortOrder.
            existing.SortOrder = status.SortOrder;
        }

        existing.Name = name;
        existing.Color = color;
        existing.IsClosed = status.IsClosed;
        // A closed status never deducts stock, even if the caller asks for both.
        existing.DeductsStock = status.DeductsStock && !status.IsClosed;
        existing.IsActive = status.IsActive;

        await context.SaveChangesAsync();
        // Create versus update follows the incoming Id, while existing.Id is read after saving so
        // a new row logs its generated key.
        await auditService.LogAsync(
            status.Id == 0 ? AuditActionType.ServiceOrderStatusCreated : AuditActionType.ServiceOrderStatusUpdated,
            "ServiceOrderStatus", existing.Id.ToString(),
            $"Service status saved: {existing.Name}");
        return existing;
    }
}
