/*
 * Creates or updates a worker from form data after checking the caller's permission, the name and
 * the commission settings. Names must be unique among non-deleted workers. An Id of zero creates a
 * worker; any other Id loads an existing non-deleted worker or fails. The audit entry is written
 * only after saving, and it logs a create or an update depending on whether the incoming Id was
 * zero.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.DTOs.Services;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ServicesCatalogService : IServicesCatalogService
{
    public async Task<Worker> SaveAsync(WorkerFormDto dto)
    {
        PermissionGuard.Require(currentUser, "workers.manage");
        var name = RequireText(dto.Name, "Worker");
        ValidateCommission(dto.CommissionType, dto.CommissionValue);
        await using var context = await dbFactory.CreateDbContextAsync();
        // Excluding the worker's own Id lets an update keep its current name without counting as a
        // duplicate.
        var duplicate = await context.Workers.AnyAsync(x => !x.IsDeleted && x.Id != dto.Id && x.Name == name);
        if (duplicate) throw UserErrors.WithText(new ArgumentException($"يوجد عامل بالاسم {name}"), "Workers.DuplicateName", name);
        Worker worker;
        if (dto.Id == 0)
        {
            // CreatedAt is set only here, so updates keep the original timestamp.
            worker = new Worker { CreatedAt = DateTime.UtcNow };
            context.Workers.Add(worker);
        }
        else
        {
            worker = await context.Workers.FirstOrDefaultAsync(x => !x.IsDeleted && x.Id == dto.Id)
                     ?? throw UserErrors.WithText(new ArgumentException("العامل غير موجود"), "Workers.NotFound");
        }
        worker.Name = name;
        // A blank or whitespace-only phone is stored as null; any other value is trimmed.
        worker.Phone = string.IsNullOrWhiteSpace(dto.Phone) ? null : dto.Phone.Trim();
        worker.UserId = dto.UserId;
        worker.CommissionType = dto.CommissionType;
        // With CommissionType.None the value is forced to 0, so a submitted 15 is stored as 0.
        worker.CommissionValue = dto.CommissionType == CommissionType.None ? 0 : dto.CommissionValue;
        worker.IsActive = dto.IsActive;
        await context.SaveChangesAsync();
        await auditFacade.LogAsync(dto.Id == 0 ? AuditActionType.WorkerCreated : AuditActionType.WorkerUpdated, "Worker", worker.Id.ToString(), $"تم حفظ العامل {worker.Name}");
        return worker;
    }
}
