/*
 * Creates or updates one service order status in a context it creates and disposes itself. It
 * checks permission, cleans the name and colour, and rejects the name if another live row uses it.
 * It then builds a new row or loads the live existing one, copies the fields, saves, and logs the
 * change. The tracked entity is returned, not the argument.
 */
using System.Linq.Expressions;
using Localization;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Validation;

namespace JalneVik.Application.Services;

public partial class ServicesCatalogService : IServicesCatalogService
{
    public async Task<ServiceOrderStatus> SaveOrderStatusAsync(ServiceOrderStatus status)
    {
        PermissionGuard.RequirePermission(authService, Messages.oU());

        var name = TrimRequiredName(status.Name, Messages.PJ());
        var color = (status.Color ?? string.Empty).Trim();
        if (color.Length == 0) color = Messages.Dx();

        using var dbContext = await dbContextFactory.CreateDbContextAsync();

        // Own Id is excluded so an update that keeps its name passes; a new status has Id 0, so
        // every live row counts.
        var nameExists = await dbContext.ServiceOrderStatuses.AnyAsync(x =>
            !x.IsDeleted && x.Id != status.Id && x.Name == name);
        if (nameExists)
            throw UserErrors.WithText(new ArgumentException("Já existe um status chamado \"" + name + "\"."),
                "Já existe um status chamado {0}.", name);

        ServiceOrderStatus savedStatus;
        if (status.Id == 0)
        {
            savedStatus = new ServiceOrderStatus { CreatedAt = DateTime.UtcNow };
            // The int? cast makes an empty table give 1 instead of an error. Deleted rows count
            // too: a top value of 4 gives 5.
            savedStatus.SortOrder = ((await dbContext.ServiceOrderStatuses.MaxAsync(x => (int?)x.SortOrder)) ?? 0) + 1;
            dbContext.ServiceOrderStatuses.Add(savedStatus);
        }
        else
        {
            savedStatus = await dbContext.ServiceOrderStatuses.FirstOrDefaultAsync(x =>
                x.Id == status.Id && !x.IsDeleted)
                ?? throw UserErrors.WithText(new ArgumentException("O status de serviço informado não foi encontrado."),
                    Messages.ny());
            savedStatus.SortOrder = status.SortOrder;
        }

        savedStatus.Name = name;
        savedStatus.Color = color;
        savedStatus.IsClosed = status.IsClosed;
        savedStatus.DeductsStock = status.DeductsStock && !status.IsClosed;
        savedStatus.IsActive = status.IsActive;

        await dbContext.SaveChangesAsync();

        // The incoming status.Id picks Created or Updated, since savedStatus gets its generated Id
        // during SaveChangesAsync.
        await auditService.LogAsync(status.Id == 0 ? AuditActionType.ServiceOrderStatusCreated : AuditActionType.ServiceOrderStatusUpdated,
            "ServiceOrderStatus", savedStatus.Id.ToString(), "Status \"" + savedStatus.Name + "\" salvo.");

        return savedStatus;
    }
}
