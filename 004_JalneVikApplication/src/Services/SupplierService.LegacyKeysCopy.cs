/*
 * Reads and writes suppliers, creating a new DbContext from the factory in every method, so no
 * context or tracked entity is shared between calls. The list, search and paging methods load each
 * supplier with its purchase orders, and GetAllAsync and SearchAsync return active suppliers only.
 * Paging narrows the set by status, debt and text, sorts by up to several keys, and counts before
 * cutting out one page. Create and update validate first, so an invalid supplier throws before
 * anything is saved, and each write is followed by an audit entry holding the old and new values.
 * Delete only clears IsActive, so GetByIdAsync, which has no status filter, still finds the
 * supplier.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using FluentValidation;
using System.Collections.Generic;

namespace JalneVik.Application.Services;

public class SupplierService : ISupplierService
{
        /// <summary>
        /// Used only for audit descriptions, and always asked for the "en" text.
        /// </summary>
        private readonly IStringLocalizer _localizer;
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly IValidator<Supplier> _validator;

    public SupplierService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuditService auditService,
        IValidator<Supplier> validator,
        IStringLocalizer localizer)
    {
                _localizer = localizer ;
        _contextFactory = contextFactory;
        _auditService = auditService;
        _validator = validator;
    }

    public async Task<IEnumerable<Supplier>> GetAllAsync()
    {
        using var context = await _contextFactory.CreateDbContextAsync();

        return await context.Suppliers
            .AsNoTracking()
            .Include(s => s.PurchaseOrders)
            .Where(s => s.IsActive)
            .OrderBy(s => s.Name)
            .ToListAsync();
    }

    public async Task<IEnumerable<Supplier>> SearchAsync(string query)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        
        // Blank or whitespace-only input falls back to the full active list instead of matching
        // everything through "%%".
        if (string.IsNullOrWhiteSpace(query))
            return await GetAllAsync();

        // Keeps active suppliers whose name or phone contains the query anywhere; a null phone can
        // only match through the name.
        return await context.Suppliers
            .AsNoTracking()
            .Include(s => s.PurchaseOrders)
            .Where(s => s.IsActive &&
                       (EF.Functions.Like(s.Name, $"%{query}%") || 
                       (s.Phone != null && EF.Functions.Like(s.Phone, $"%{query}%"))))
            .OrderBy(s => s.Name)
            .ToListAsync();
    }

    public async Task<(IEnumerable<Supplier> Suppliers, int TotalCount)> GetPagedSuppliersAsync(
        string search,
        string statusFilter,
        string debtFilter,
        List<(string PropertyName, bool IsDescending)>? sorts,
        int page,
        int pageSize)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        IQueryable<Supplier> queryable = context.Suppliers
            .Include(s => s.PurchaseOrders);

        // Status filter
        if (statusFilter == "Active")
            queryable = queryable.Where(s => s.IsActive);
        else if (statusFilter == "Inactive")
            queryable = queryable.Where(s => !s.IsActive);
        else
            queryable = queryable.Where(s => s.IsActive); // Default: active

        // Debt filter
        if (debtFilter == "WithDebt")
            queryable = queryable.Where(s => s.TotalDebt > 0);
        else if (debtFilter == "NoDebt")
            queryable = queryable.Where(s => s.TotalDebt == 0);

        // Search
        if (!string.IsNullOrWhiteSpace(search))
        {
            // Trimmed, so surrounding spaces typed into the search box do not stop a match.
            var q = search.Trim();
            queryable = queryable.Where(s =>
                s.Name.Contains(q) ||
                (s.Phone != null && s.Phone.Contains(q)) ||
                (s.Address != null && s.Address.Contains(q)) ||
                (s.Email != null && s.Email.Contains(q)));
        }

        // Sorting
        if (sorts != null && sorts.Count > 0)
        {
            // The first recognised key starts the order and each later one adds a ThenBy, while
            // unknown names are skipped. For example, [("TotalDebt", true), ("Name", false)] gives
            // OrderByDescending(TotalDebt).ThenBy(Name).
            IOrderedQueryable<Supplier>? ordered = null;
            foreach (var (prop, desc) in sorts)
            {
                if (prop == "Name")
                {
                    ordered = ordered == null
                        ? (desc ? queryable.OrderByDescending(s => s.Name) : queryable.OrderBy(s => s.Name))
                        : (desc ? ordered.ThenByDescending(s => s.Name) : ordered.ThenBy(s => s.Name));
                }
                else if (prop == "TotalDebt")
                {
                    ordered = ordered == null
                        ? (desc ? queryable.OrderByDescending(s => s.TotalDebt) : queryable.OrderBy(s => s.TotalDebt))
                        : (desc ? ordered.ThenByDescending(s => s.TotalDebt) : ordered.ThenBy(s => s.TotalDebt));
                }
                else if (prop == "CreatedAt")
                {
                    ordered = ordered == null
                        ? (desc ? queryable.OrderByDescending(s => s.CreatedAt) : queryable.OrderBy(s => s.CreatedAt))
                        : (desc ? ordered.ThenByDescending(s => s.CreatedAt) : ordered.ThenBy(s => s.CreatedAt));
                }
            }
            // If no key was recognised, sorting falls back to Name so the paging below has a fixed
            // order.
            if (ordered != null)
                queryable = ordered;
            else
                queryable = queryable.OrderBy(s => s.Name);
        }
        else
        {
            queryable = queryable.OrderBy(s => s.Name);
        }

        // Counted after filtering but before Skip and Take, so this is the total across all pages.
        var totalCount = await queryable.CountAsync();
        // Page is 1-based: page 3 with pageSize 20 skips 40 rows and returns rows 41 to 60.
        var suppliers = await queryable
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync();

        return (suppliers, totalCount);
    }

    public async Task<Supplier?> GetByIdAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Suppliers
            .Include(s => s.PurchaseOrders)
            .FirstOrDefaultAsync(s => s.Id == id);
    }

    public async Task<Supplier> CreateAsync(Supplier supplier)
    {
        await _validator.ValidateAndThrowAsync(supplier);

        using var context = await _contextFactory.CreateDbContextAsync();
        // Overwrites any CreatedAt the caller set.
        supplier.CreatedAt = DateTime.UtcNow;
        context.Suppliers.Add(supplier);
        await context.SaveChangesAsync();

        // Compared with a blank Supplier, so newVals holds the fields that were filled in. The Id
        // used as the audit key is the one SaveChangesAsync has just assigned.
        var (_, newVals) = AuditHelper.GetChanges(new Supplier(), supplier);
        await _auditService.LogAsync(AuditActionType.CreateSupplier, "Supplier", supplier.Id.ToString(), _localizer.Get("Supplier_Legacy_094", "en"), null, newVals);
        return supplier;
    }

    public async Task<Supplier> UpdateAsync(Supplier supplier)
    {
        await _validator.ValidateAndThrowAsync(supplier);

        using var context = await _contextFactory.CreateDbContextAsync();
        
        // Read without tracking, so the caller's instance can be attached by Update below without
        // clashing with a tracked entity of the same key.
        var oldSupplier = await context.Suppliers.AsNoTracking().FirstOrDefaultAsync(s => s.Id == supplier.Id);
        // The audit comparison needs the stored row, so an unknown id throws before anything is
        // written.
        if (oldSupplier == null) throw new Exception("Supplier not found");
        var (oldVals, newVals) = AuditHelper.GetChanges(oldSupplier, supplier);

        // Marks the supplier as modified, so all of its columns are written, not only the changed
        // ones.
        context.Suppliers.Update(supplier);
        await context.SaveChangesAsync();

        await _auditService.LogAsync(AuditActionType.UpdateSupplier, "Supplier", supplier.Id.ToString(), string.Format(_localizer.Get("Audit_ModifySupplierFormat", "en"), supplier.Name), oldVals, newVals);
        return supplier;
    }

    public async Task DeleteAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // An unknown id does nothing and writes no audit entry.
        var supplier = await context.Suppliers.FindAsync(id);
        if (supplier != null)
        {
            supplier.IsActive = false;
            await context.SaveChangesAsync();
            
            await context.SaveChangesAsync();
            
            // Snapshots only the name, phone, address and debt as the old values; the new values
            // are left null.
            var oldVals = System.Text.Json.JsonSerializer.Serialize(new { supplier.Name, supplier.Phone, supplier.Address, supplier.TotalDebt });
            await _auditService.LogAsync(AuditActionType.DeleteSupplier, "Supplier", supplier.Id.ToString(), _localizer.Get("Supplier_Legacy_240", "en"), oldVals, null);
        }
    }
}
