/*
 * Creates or updates a worker: the name is normalized and checked for uniqueness among non-deleted
 * workers, then the entity is created or loaded, three fields are copied, changes are saved and an
 * audit entry records the saved Id.
 */
using Microsoft.EntityFrameworkCore;

using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
  public partial class ServicesCatalogService
{
    public async Task<Worker> SaveWorkerAsync(Worker worker)
    {
      Guard.AgainstNull(worker, "Worker");

      using var context = await _contextFactory.CreateDbContextAsync();
      // A null result from Strip with limit 120 is treated as an empty name and rejected.
      var normalizedName = global::JalneVik.Core.Utils.StringExtensions.Strip(worker.FullName, 120)
        ?? throw UserErrors.WithText(new ArgumentException(), AppErrors.WorkerNameCannotBeEmpty);

      var exists = await context.Workers
        .AnyAsync(x => x.Id != worker.Id && !x.IsDeleted && x.FullName == normalizedName);
      if (exists)
        throw UserErrors.WithText(new ArgumentException($"{AppErrors.WorkerWithSameName.Strip()}{normalizedName}{AppErrors.AlreadyExists.Strip()}")
          , AppErrors.WorkerWithSameName, normalizedName);

      var entity = worker.Id == 0
        ? new Worker() 
          { CreatedAt = DateTime.UtcNow }
        : await context.Workers.FirstOrDefaultAsync(x => x.Id == worker.Id && !x.IsDeleted)
          ?? throw UserErrors.WithText(new ArgumentException(), AppErrors.WorkerDoesNotExist);

      // Only a new worker is added; a loaded one is already tracked by the context.
      if (worker.Id == 0)
        context.Workers.Add(entity);

      // Strip runs again on the same input, so the null-forgiving operator relies on the check
      // above.
      entity.FullName = global::JalneVik.Core.Utils.StringExtensions.Strip(worker.FullName, 120)!;
      entity.Phone = worker.Phone;
      entity.IsActive = worker.IsActive;

      await context.SaveChangesAsync();

      // Audit follows the save so entity.Id holds the stored key.
      await _audit.LogAsync(
        worker.Id == 0 ? AuditActionType.WorkerCreated : AuditActionType.WorkerUpdated,
        AppAreas.Catalog,
        entity.Id.ToString(),
        $"{AppAuditMessages.WorkerRecord}{entity.FullName}"
      );

      return entity;
    }
  }
}
