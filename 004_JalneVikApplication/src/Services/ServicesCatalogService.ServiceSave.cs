/*
 * Saves a service catalogue entry, new or existing, together with the products it consumes. Input
 * checks run first and need no database: permission, name, price, duration, commission and
 * resource quantities and duplicates. One context then checks that the name is unique and that the
 * product ids exist, loads or creates the row, and merges the resource list by product.
 * ApplyServiceChangesAsync works on that same tracked entity before the single SaveChanges. The
 * audit record is written only after the save has succeeded.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Constants;
using JalneVik.Infrastructure.Data;
using Validation;

namespace JalneVik.Application.Services
{
    public partial class ServicesCatalogService : IServicesCatalogService
    {
        public async Task<ServiceItem> SaveServiceAsync(ServiceItem service)
        {
            // The permission check runs before any validation or database access, so a caller
            // without it learns nothing about their input.
            PermissionGuard.EnsurePermission(authService, localizer, PermissionKeys.ServicesCatalogManage);
            // The trimmed name is used both for the duplicate lookup and as the stored value, so
            // names differing only in surrounding spaces count as duplicates.
            var trimmedName = TrimRequiredName(service.Name, SSD.SSD_ServicesCatalogService_SaveServiceAsync_عفوا);

            if (service.Price < 0)
            {
                throw UserErrors.WithText(
                    new ArgumentException(SSD.SSD_ServicesCatalogService_SaveServiceAsync_السعر_لا_يجوز_أن_يكون_سالباً),
                                            SSD.SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_السعر);
            }

            // Together with the check above, the accepted price range is 0 to 10000000 inclusive.
            if (service.Price > 10000000)
            {
                throw UserErrors.WithText(
                    new ArgumentException(SSD.SSD_ServicesCatalogService_SaveServiceAsync_السعر_يتجاوز_الحد_الأقصى_المسموح_به),
                                            SSD.SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_السعر);
            }

            // A null duration skips both duration checks and is stored as null.
            if (service.DurationMinutes != null && service.DurationMinutes > 52560000) // 100 years
            {
                throw UserErrors.WithText(
                    new ArgumentException(SSD.SSD_ServicesCatalogService_SaveServiceAsync_المدة_تتجاوز_الحد_الأقصى_المسموح_به),
                                            SSD.SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_المدة);
            }

            if (service.DurationMinutes != null && service.DurationMinutes < 0)
            {
                throw UserErrors.WithText(
                    new ArgumentException(SSD.SSD_ServicesCatalogService_SaveServiceAsync_المدة_لا_يمكن_أن_تكون_سالبة),
                                            SSD.SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_المدة);
            }

            ValidateCommission(service.CommissionType, service.CommissionValue);

            foreach (var resource in service.Resources)
            {
                // A zero quantity is rejected as well as a negative one.
                if (resource.Quantity <= 0)
                {
                    throw UserErrors.WithText(new ArgumentException(SSD.SSD_ServicesCatalogService_SaveServiceAsync_الكمية_في_الموارد_يجب_أن_تكون_أكبر_من_صفر), SSD.SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_الموارد);
                }
            }

            // Resources are compared by ProductId, so products 3, 3 and 5 give 2 distinct values
            // against a count of 3 and are rejected.
            if (service.Resources.Select(r => r.ProductId).Distinct().Count() != service.Resources.Count)
            {
                throw UserErrors.WithText(new ArgumentException(SSD.SSD_ServicesCatalogService_SaveServiceAsync_لا_يمكن_إضافة_نفس_المنتج_أكثر_من_مرة), SSD.SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_الموارد);
            }



            using var db = await dbContextFactory.CreateDbContextAsync();
            // Excluding the entry's own Id lets an entry keep its name on update. Soft-deleted
            // entries are ignored, so their names can be reused.
            var nameExists = await db.ServiceItems.AnyAsync(s => !s.IsDeleted && s.Id != service.Id && s.Name == trimmedName);
                        if (nameExists)
                        {
                            throw UserErrors.WithText(
                                new ArgumentException(SSD.SSD_ServicesCatalogService_SaveServiceAsync_اسم_الخدمة + trimmedName + SSD.SSD_ServicesCatalogService_SaveServiceAsync_موجود_مسبقاً_يرجى_اختيار_اسم_آخر),
                                                        SSD.SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_حفظ_الخدمة,
                                                        trimmedName);
                        }
            
            ServiceItem? serviceToSave;
            // An Id of 0 marks a new entry; it is added to the context now and its fields are
            // filled in below.
            if (service.Id == 0)
            {
                serviceToSave = new ServiceItem { CreatedAt = DateTime.UtcNow };
                db.ServiceItems.Add(serviceToSave);
            }
            else
            {
                // Resources and options with their parts are loaded so that the merge below and
                // ApplyServiceChangesAsync see the current child rows. A soft-deleted entry counts
                // as not found.
                serviceToSave = await db.ServiceItems
                    .Include(s => s.Resources)
                    .Include(s => s.Options)
                    .ThenInclude(o => o.Parts)
                    .FirstOrDefaultAsync(s => s.Id == service.Id && !s.IsDeleted);

                if (serviceToSave == null)
                {
                    throw UserErrors.WithText(
                        new ArgumentException(SSD.SSD_ServicesCatalogService_SaveServiceAsync_الخدمة_غير_موجودة),
                        SSD.SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_حفظ_الخدمة);
                }
            }

            serviceToSave.Name = trimmedName;
            serviceToSave.CategoryId = service.CategoryId;
            serviceToSave.Price = service.Price;
            serviceToSave.DurationMinutes = service.DurationMinutes;
            serviceToSave.CommissionType = service.CommissionType;
            // With no commission the stored value is forced to 0, whatever the caller sent.
            serviceToSave.CommissionValue = service.CommissionType == CommissionType.None ? 0 : service.CommissionValue;
            serviceToSave.IsActive = service.IsActive;

            // Validate supplied product ids exist
            var suppliedProductIds = service.Resources.Select(r => r.ProductId).ToList();
            // The check counts matching products rather than comparing ids, so it relies on the
            // duplicate check above. Ids 3, 3 and 9 with only 3 existing would give 1 against 3
            // anyway, but 3, 3 alone would count 1 against 2. An empty list gives 0 = 0 and
            // passes.
            var validProductCount = await db.Products.CountAsync(p => suppliedProductIds.Contains(p.Id));
            if (validProductCount != suppliedProductIds.Count)
            {
                throw UserErrors.WithText(new ArgumentException(SSD.SSD_ServicesCatalogService_SaveServiceAsync_معرف_منتج_غير_صالح), SSD.SSD_ServicesCatalogService_SaveServiceAsync_خطأ_في_الموارد);
            }
            
            // This collects the ids of persisted resource rows that the incoming list keeps. New
            // rows still have Id 0 and are left out.
            var existingResourceIds = new HashSet<int>();
            foreach (var newResource in service.Resources)
            {
                // Rows are matched by ProductId, so an existing row is updated in place instead of
                // being replaced.
                var existing = serviceToSave.Resources.FirstOrDefault(r => r.ProductId == newResource.ProductId);
                if (existing == null)
                {
                    existing = new ServiceResource { ProductId = newResource.ProductId };
                    serviceToSave.Resources.Add(existing);
                }
                
                existing.Quantity = newResource.Quantity;
                
                if (existing.Id != 0)
                {
                    existingResourceIds.Add(existing.Id);
                }
            }

            // Remove any resources that were not included in the updated list
            foreach (var removed in serviceToSave.Resources.Where(r => r.Id != 0 && !existingResourceIds.Contains(r.Id)).ToList())
            {
                // Only persisted rows whose ids were not kept are deleted. ToList takes a snapshot
                // first, so the collection is not enumerated while it is being changed.
                db.ServiceResources.Remove(removed);
            }

            await ApplyServiceChangesAsync(db, serviceToSave, service);

            // One SaveChanges commits the entry, resources and option changes together and assigns
            // the new entry's generated Id.
            await db.SaveChangesAsync();

            // The action type comes from the incoming Id, because serviceToSave.Id is no longer 0
            // after a save. If auditing throws, the save has already been committed.
            await auditService.LogAsync(
                service.Id == 0 ? AuditActionType.ServiceAdded : AuditActionType.ServiceUpdated,
                SSD.SSD_Review_ServicesPage_جدول_الخدمات,
                serviceToSave.Id.ToString(),
                $"تم حفظ الخدمة: {serviceToSave.Name}"
            );

            // The returned entity belongs to a context that is disposed when this method exits.
            return serviceToSave;
        }
    }
}
