/*
 * Saves a worker: permission and input checks run first, then one short-lived context checks for a
 * duplicate name, loads or creates the row, copies the fields and saves. The audit entry is
 * written only after saving, so new rows log their generated key.
 */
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
    public async Task<Worker> SaveAsync(Worker worker)
    {
        PermissionGuard.RequirePermission(authService, Messages.oU());
        var name = TrimRequiredName(worker.Name, nameof(Worker));
        ValidateCommission(worker.CommissionType, worker.CommissionValue);
        using var context = await dbContextFactory.CreateDbContextAsync();
        // Rows with the same Id are excluded, so keeping one's own name passes; for a new worker
        // (Id 0) every non-deleted row is compared.
        var nameTaken = await context.Workers.AnyAsync(x =>
            !x.IsDeleted && x.Id != worker.Id && x.Name == name);
        if (nameTaken)
        {
            throw UserErrors.WithText(
                new ArgumentException($"يوجد حلاق باسم {name} بالفعل، يرجى اختيار اسم مختلف."),
                "duplicate worker name {0}",
                name);
        }

        Worker item;
        if (worker.Id == 0)
        {
            item = new Worker { CreatedAt = DateTime.UtcNow };
            context.Workers.Add(item);
        }
        else
        {
            // Soft-deleted rows count as missing, so they cannot be edited through this path.
            var loaded = await context.Workers.FirstOrDefaultAsync(x => x.Id == worker.Id && !x.IsDeleted);
            if (loaded == null)
            {
                throw UserErrors.WithText(
                    new ArgumentException("لم يتم العثور على الحلاق."),
                    "worker not found");
            }
            item = loaded;
        }

        item.Name = name;
        item.Phone = string.IsNullOrWhiteSpace(worker.Phone) ? null : worker.Phone.Trim();
        item.UserId = worker.UserId;
        item.CommissionType = worker.CommissionType;
        // A None commission type always stores zero, e.g. None with value 15 saves 0.
        item.CommissionValue = worker.CommissionType == CommissionType.None ? 0 : worker.CommissionValue;
        item.IsActive = worker.IsActive;
        await context.SaveChangesAsync();
        // The input object never receives the new key, so its Id of 0 still marks a creation here.
        await auditService.LogAsync(
            worker.Id == 0 ? AuditActionType.WorkerCreated : AuditActionType.WorkerUpdated,
            nameof(Worker),
            item.Id.ToString(),
            $"تعديل بيانات الحلاق {item.Name}");
        return item;
    }
}
