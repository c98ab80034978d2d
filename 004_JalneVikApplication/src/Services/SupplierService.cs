    /*
     * Manages supplier records, and each method opens its own database context from the factory
     * and disposes it before returning. List and search reads return only active suppliers, unless
     * the paged status filter asks for inactive ones, and they load each supplier's purchase
     * orders. Creation validates the supplier and saves it with zero debt. Inside one transaction
     * it records any opening debt as an adjustment and lets the ledger settle it, and the audit
     * entry is written after commit. Updates keep debt, active flag and creation time from the
     * stored row, and deletion only clears the active flag; both then write an audit entry.
     */
    using System.Linq.Expressions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Ledger;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public class SupplierService : ISupplierService
{
    private readonly IStringLocalizer _localizer;
    /// <summary>
    /// Contexts come from a factory rather than being injected, so each call gets a short-lived
    /// context and returned entities are no longer attached to it.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly IValidator<Supplier> _validator;
    private readonly IAuthService _authService;

    public SupplierService(
        IDbContextFactory<JalneVikDbContext> contextFactory, 
        IAuditService auditService,
        IValidator<Supplier> validator,
        IStringLocalizer localizer,
        IAuthService authService)
    {
        _authService = authService;
        _localizer = localizer;
        _contextFactory = contextFactory;
        _auditService = auditService;
        _validator = validator;
    }

    /// <summary>
    /// Untracked read of active suppliers only, in name order.
    /// </summary>
    public async Task<IEnumerable<Supplier>> GetAllAsync()
    {
        using var _context = await _contextFactory.CreateDbContextAsync();
        return await _context.Suppliers
            .AsNoTracking()
            .Include(s => s.PurchaseOrders)
            .Where(s => s.IsActive)
            .OrderBy(s => s.Name)
            .ToListAsync();
    }

    /// <summary>
    /// A blank or whitespace query falls back to GetAllAsync. Otherwise the text is wrapped as
    /// %query% for a LIKE match on name, phone, address or email, and null optional fields are
    /// checked first so they simply don't match.
    /// </summary>
    public async Task<IEnumerable<Supplier>> SearchAsync(string query)
    {
        using var _context = await _contextFactory.CreateDbContextAsync();
        if (string.IsNullOrWhiteSpace(query))
        {
            return await GetAllAsync();
        }

        return await _context.Suppliers
            .AsNoTracking()
            .Include(s => s.PurchaseOrders)
            .Where(s => s.IsActive && (EF.Functions.Like(s.Name, string.Format("%{0}%", query)) || 
                                      (s.Phone != null && EF.Functions.Like(s.Phone, string.Format("%{0}%", query))) ||
                                      (s.Address != null && EF.Functions.Like(s.Address, string.Format("%{0}%", query))) ||
                                      (s.Email != null && EF.Functions.Like(s.Email, string.Format("%{0}%", query)))))
            .OrderBy(s => s.Name)
            .ToListAsync();
    }

    /// <summary>
    /// Steps run in a fixed order: filter, sort, count, then page. An unrecognised status value
    /// behaves like "Active", and an unrecognised debt value applies no debt filter.
    /// </summary>
    public async Task<(IEnumerable<Supplier> Items, int TotalCount)> GetPagedSuppliersAsync(string? search, string? statusFilter, string? debtFilter, List<(string Path, bool Descending)>? sorts, int page, int pageSize)
    {
        using var _context = await _contextFactory.CreateDbContextAsync();
        var query = _context.Suppliers.Include(s => s.PurchaseOrders).AsQueryable();

        // Status filter
        if (statusFilter == "Active") query = query.Where(s => s.IsActive);
        else if (statusFilter == "Inactive") query = query.Where(s => !s.IsActive);
        else query = query.Where(s => s.IsActive); // Default to Active for Suppliers

        // Debt filter
        if (debtFilter == "Debt") query = query.Where(s => s.TotalDebt > 0);
        else if (debtFilter == "ZeroDebt") query = query.Where(s => s.TotalDebt == 0);

        // Search filter
        if (!string.IsNullOrWhiteSpace(search))
        {
            // Trimmed once so that, for example, "  Ana " matches as "Ana" in every column.
            string s = search.Trim();
            query = query.Where(x => 
                x.Name.Contains(s) || 
                (x.Phone != null && x.Phone.Contains(s)) || 
                (x.Address != null && x.Address.Contains(s)) || 
                (x.Email != null && x.Email.Contains(s)));
        }

        // Sorting
        if (sorts != null && sorts.Count > 0)
        {
            // Stays null until the first recognised column, which must start with OrderBy; each
            // later column can only extend it with ThenBy.
            IOrderedQueryable<Supplier>? orderedQuery = null;
            // Sorts apply in list order, with the first recognised column as the primary key.
            // Unknown column names are skipped, and if none is recognised the list is in name
            // order, as with no sort.
            foreach (var sortItem in sorts)
            {
                if (sortItem.Path == "Name")
                {
                    if (orderedQuery == null) orderedQuery = !sortItem.Descending ? query.OrderBy(x => x.Name) : query.OrderByDescending(x => x.Name);
                    else orderedQuery = !sortItem.Descending ? orderedQuery.ThenBy(x => x.Name) : orderedQuery.ThenByDescending(x => x.Name);
                }
                else if (sortItem.Path == "Debt")
                {
                    if (orderedQuery == null) orderedQuery = !sortItem.Descending ? query.OrderBy(x => x.TotalDebt) : query.OrderByDescending(x => x.TotalDebt);
                    else orderedQuery = !sortItem.Descending ? orderedQuery.ThenBy(x => x.TotalDebt) : orderedQuery.ThenByDescending(x => x.TotalDebt);
                }
                else if (sortItem.Path == "CreatedAt")
                {
                    if (orderedQuery == null) orderedQuery = !sortItem.Descending ? query.OrderBy(x => x.CreatedAt) : query.OrderByDescending(x => x.CreatedAt);
                    else orderedQuery = !sortItem.Descending ? orderedQuery.ThenBy(x => x.CreatedAt) : orderedQuery.ThenByDescending(x => x.CreatedAt);
                }
            }
            query = orderedQuery ?? query.OrderBy(x => x.Name);
        }
        else
        {
            query = query.OrderBy(x => x.Name);
        }

        // Counted after filtering but before paging, so TotalCount is the full number of matches
        // and not the page size.
        int totalCount = await query.CountAsync();
        // The page number is 1-based: page 3 with pageSize 20 skips 40 rows and takes 20.
        var items = await query.Skip((page - 1) * pageSize).Take(pageSize).ToListAsync();

        return (items, totalCount);
    }

    /// <summary>
    /// There is no active-flag filter, so inactive suppliers are found too. When no row has the id,
    /// the returned value is null despite the non-nullable return type.
    /// </summary>
    public async Task<Supplier> GetByIdAsync(int id)
    {
        using var _context = await _contextFactory.CreateDbContextAsync();
        var supplier = await _context.Suppliers
            .Include(s => s.PurchaseOrders)
            .FirstOrDefaultAsync(s => s.Id == id);
        return supplier!;
    }

    public async Task<Supplier> CreateAsync(Supplier supplier)
    {
        // Runs before any context is opened, so a supplier that fails validation throws without
        // touching the database.
        await _validator.ValidateAndThrowAsync(supplier);
        using var _context = await _contextFactory.CreateDbContextAsync();
        
        supplier.CreatedAt = DateTime.UtcNow;
        // Rounded to two decimals away from zero, so 10.005 becomes 10.01 and -10.005 becomes
        // -10.01. The stored debt is then zeroed so that the balance comes only from the
        // adjustment and settlement below.
        var initialDebt = Math.Round(supplier.TotalDebt, 2, MidpointRounding.AwayFromZero);
        supplier.TotalDebt = 0m;

        // Spans the supplier insert, the adjustment and the settlement, so a failure in any of
        // them rolls back and leaves no supplier behind.
        using var transaction = await _context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            _context.Suppliers.Add(supplier);
            // This first save assigns supplier.Id, which the adjustment needs as its foreign key.
            await _context.SaveChangesAsync();

            // A zero opening debt skips the adjustment and settlement, while a negative one is
            // still recorded. Without a signed-in user, the adjustment is attributed to an admin
            // if one exists, taking the lowest id. FirstAsync throws when there are no users at
            // all, which rolls the whole creation back.
            if (initialDebt != 0m)
            {
                // Record the opening balance as an existing-debt adjustment, then let the ledger settle it.
                var currentUserId = _authService.CurrentUser?.Id ?? await _context.Users
                    .OrderByDescending(u => u.IsAdmin)
                    .ThenBy(u => u.Id)
                    .Select(u => u.Id)
                    .FirstAsync();

                _context.SupplierDebtAdjustments.Add(new SupplierDebtAdjustment
                {
                    SupplierId = supplier.Id,
                    Amount = initialDebt,
                    Kind = SupplierDebtAdjustment.AdjustmentKind.ExistingDebt,
                    Reason = _localizer.Get("Invoice_SupplierPayment_New_Payment_Method_Other", _localizer.CurrentLanguage),
                    Date = supplier.CreatedAt,
                    UserId = currentUserId
                });
                // The adjustment is saved before SettleAsync runs on the same context.
                await _context.SaveChangesAsync();

                await SupplierLedger.SettleAsync(_context, supplier.Id);
                // Persists whatever the settlement changed on the context.
                await _context.SaveChangesAsync();
            }

            await transaction.CommitAsync();
            // Set right after commit, so a later failure such as audit logging does not try to
            // roll back a committed transaction. The exception is still rethrown.
            committed = true;

            // Diffed against a blank Supplier, so newValues holds the values the supplier was
            // created with. The audit call passes null for old values.
            var (_, newValues) = AuditHelper.GetChanges(new Supplier(), supplier);
            await _auditService.LogAsync(
                AuditActionType.Create, 
                "Supplier", 
                supplier.Id.ToString(), 
                _localizer.Get("Supplier_Audit_Action_Create", _localizer.CurrentLanguage), 
                null, 
                newValues);

            return supplier;
        }
        catch
        {
            if (!committed) await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Copies the caller's values onto the stored row. A missing id throws a plain Exception with a
    /// localized message.
    /// </summary>
    public async Task<Supplier> UpdateAsync(Supplier supplier)
    {
        await _validator.ValidateAndThrowAsync(supplier);
        using var _context = await _contextFactory.CreateDbContextAsync();
        
        var existing = await _context.Suppliers.FirstOrDefaultAsync(s => s.Id == supplier.Id);
        if (existing == null) throw new Exception(_localizer.Get("Supplier_ErrorNotFound", _localizer.CurrentLanguage));

        // Taken from the stored row, so debt, active state and creation time cannot be changed
        // through this method. Debt moves only through the ledger, and active state only through
        // deletion.
        supplier.TotalDebt = existing.TotalDebt;
        supplier.IsActive = existing.IsActive;
        supplier.CreatedAt = existing.CreatedAt;

        // Diffed before SetValues so that oldValues still reflects the stored row.
        var (oldValues, newValues) = AuditHelper.GetChanges(existing, supplier);

        // Copies matching scalar properties onto the tracked entity, and EF then writes only the
        // columns whose values differ.
        _context.Entry(existing).CurrentValues.SetValues(supplier);
        await _context.SaveChangesAsync();

        await _auditService.LogAsync(
            AuditActionType.Update, 
            "Supplier", 
            supplier.Id.ToString(), 
            string.Format(_localizer.Get("Supplier_Audit_Action_Update", _localizer.CurrentLanguage), supplier.Name), 
            oldValues, 
            newValues);

        return supplier;
    }

    /// <summary>
    /// Soft delete that only clears IsActive, so the row and its purchase orders stay in place. An
    /// unknown id does nothing: no exception and no audit entry.
    /// </summary>
    public async Task DeleteAsync(int id)
    {
        using var _context = await _contextFactory.CreateDbContextAsync();
        var supplier = await _context.Suppliers.FindAsync(id);
        if (supplier != null)
        {
            supplier.IsActive = false;
            await _context.SaveChangesAsync();
            await _context.SaveChangesAsync();

            // Snapshot of name, phone, address and debt as the deleted state; no new values are
            // logged.
            var oldValues = System.Text.Json.JsonSerializer.Serialize(new
            {
                Name = supplier.Name,
                Phone = supplier.Phone,
                Address = supplier.Address,
                TotalDebt = supplier.TotalDebt
            });
            
            await _auditService.LogAsync(
                AuditActionType.Delete, 
                "Supplier", 
                supplier.Id.ToString(), 
                _localizer.Get("Supplier_Audit_Action_Delete", _localizer.CurrentLanguage), 
                oldValues);
        }
    }
}
