/*
 * Serves customer records from the database. Each method opens its own short-lived context from
 * the factory, so no tracked entities are shared between calls. Reads use no-tracking queries and
 * hide deactivated customers unless a customer is fetched by id or the inactive status filter is
 * chosen. Create and update validate the entity, require a signed-in user and check name and phone
 * uniqueness among active customers before saving. Payment recording and voiding change the
 * payment, the customer balance and an optional cash drawer row inside one database transaction,
 * and write their audit entry only after the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Enums;
using FluentValidation;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Interfaces;
using JalneVik.Core.Localization;

using JalneVik.Application.Helpers;
namespace JalneVik.Application.Services;

public class CustomerService : ICustomerService
{
    private readonly JalneVik.Core.Interfaces.IStringLocalizer _localizer;
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly IAuthService _authService;
    private readonly ICashDrawerService _cashDrawerService;
    private readonly IValidator<JalneVik.Core.Entities.Customer> _validator;

    /// <summary>
    /// All six dependencies are stored as given and none is checked here, so a missing one surfaces
    /// only when a method first uses it.
    /// </summary>
    public CustomerService(
        IDbContextFactory<JalneVikDbContext> contextFactory, 
        IAuditService auditService, 
        IAuthService authService, 
        ICashDrawerService cashDrawerService,
        IValidator<JalneVik.Core.Entities.Customer> validator,
        JalneVik.Core.Interfaces.IStringLocalizer localizer)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _auditService = auditService;
        _authService = authService;
        _cashDrawerService = cashDrawerService;
        _validator = validator;
    }

    /// <summary>
    /// Only active customers are returned, sorted by name, and the list is materialized before the
    /// context is disposed, so the caller gets untracked objects.
    /// </summary>
    public async Task<IEnumerable<Customer>> GetAllAsync()
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Customers.AsNoTracking()
            .Where(c => c.IsActive)
            .OrderBy(c => c.Name)
            .ToListAsync();
    }

    /// <summary>
    /// Returns the same active, name-ordered list, but each customer arrives with its Invoices
    /// collection loaded, so invoice-based figures need no further queries.
    /// </summary>
    public async Task<IEnumerable<Customer>> GetAllWithStatsAsync()
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Customers.AsNoTracking()
            .Include(c => c.Invoices)
            .Where(c => c.IsActive)
            .OrderBy(c => c.Name)
            .ToListAsync();
    }

    public async Task<IEnumerable<Customer>> SearchAsync(string query)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // A blank or whitespace-only query delegates to GetAllAsync, which opens its own context,
        // so the one created above goes unused in that case. Otherwise the text is wrapped in % on
        // both sides, so "ann" matches anywhere in the name or phone. The text is not escaped, so
        // % or _ typed by the user act as LIKE wildcards.
        if (string.IsNullOrWhiteSpace(query))
        {
            // Fallback to active list if no search query
            return await GetAllAsync();
        }

        // Match name or phone with EF.Functions.Like
        return await context.Customers.AsNoTracking()
            .Where(c => c.IsActive && 
                (EF.Functions.Like(c.Name, string.Format("%{0}%", query)) ||
                (c.Phone != null && EF.Functions.Like(c.Phone, string.Format("%{0}%", query)))))
            .OrderBy(c => c.Name)
            .ToListAsync();
    }

    /// <summary>
    /// Builds one query in stages (status, debt, search, sort), then counts it and fetches a single
    /// page. Because the Invoices include is kept throughout, every returned customer carries its
    /// invoices.
    /// </summary>
    public async Task<(IEnumerable<Customer> Items, int TotalCount)> GetPagedCustomersAsync(string? search, string? statusFilter, string? debtFilter, System.Collections.Generic.List<(string Column, bool Descending)>? sorts, int page, int pageSize)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // The status and debt filters below compare the raw strings to the Loc values. A debt
        // filter that matches neither adds no condition, and a customer with a negative TotalDebt
        // passes only that neutral case, since it fails both "> 0" and "== 0".
        var queryable = context.Customers.Include(c => c.Invoices).AsQueryable();

        // Apply Status Filter
        if (statusFilter == Loc.Status_Active)
            queryable = queryable.Where(c => c.IsActive);
        else if (statusFilter == Loc.Status_Inactive)
            queryable = queryable.Where(c => !c.IsActive);
        else
            queryable = queryable.Where(c => c.IsActive); // Defaults to active customers

        // Apply Debt Filter
        if (debtFilter == Loc.Debt_WithDebt)
            queryable = queryable.Where(c => c.TotalDebt > 0);
        else if (debtFilter == Loc.Debt_NoDebt)
            queryable = queryable.Where(c => c.TotalDebt == 0);

        // Apply Search
        if (!string.IsNullOrWhiteSpace(search))
        {
            // Surrounding spaces are trimmed before matching, so " 555 " finds phones containing
            // "555".
            var q = search.Trim();
            // A customer matches when any of the three fields contains the text. Phone and Address
            // are skipped when null, so only Name is required.
            queryable = queryable.Where(c => c.Name.Contains(q) || (c.Phone != null && c.Phone.Contains(q)) || (c.Address != null && c.Address.Contains(q)));
        }

        // Apply Sorting
        if (sorts != null && sorts.Count > 0)
        {
            // The variable stays null until a recognized column appears. The first recognized
            // column becomes OrderBy and later ones become ThenBy, so list order sets priority.
            // Unknown column names are ignored.
            IOrderedQueryable<Customer>? orderedQuery = null;
            foreach (var sort in sorts)
            {
                if (sort.Column == Loc.Column_Name)
                {
                    orderedQuery = orderedQuery == null 
                        ? (sort.Descending ? queryable.OrderByDescending(c => c.Name) : queryable.OrderBy(c => c.Name))
                        : (sort.Descending ? orderedQuery.ThenByDescending(c => c.Name) : orderedQuery.ThenBy(c => c.Name));
                }
                else if (sort.Column == Loc.Column_Debt)
                {
                    // Debt sorts on the stored TotalDebt, so in ascending order a credit balance
                    // such as -10 comes before 0.
                    orderedQuery = orderedQuery == null 
                        ? (sort.Descending ? queryable.OrderByDescending(c => c.TotalDebt) : queryable.OrderBy(c => c.TotalDebt))
                        : (sort.Descending ? orderedQuery.ThenByDescending(c => c.TotalDebt) : orderedQuery.ThenBy(c => c.TotalDebt));
                }
                else if (sort.Column == Loc.Column_Sold)
                {
                    // Invoice totals are summed as decimal? so that a customer without invoices
                    // yields null, and ?? 0 then places them with zero-sales customers. Invoices
                    // of 40 and 60 sort as 100.
                    orderedQuery = orderedQuery == null 
                        ? (sort.Descending ? queryable.OrderByDescending(c => c.Invoices.Sum(i => (decimal?)i.Total) ?? 0) : queryable.OrderBy(c => c.Invoices.Sum(i => (decimal?)i.Total) ?? 0))
                        : (sort.Descending ? orderedQuery.ThenByDescending(c => c.Invoices.Sum(i => (decimal?)i.Total) ?? 0) : orderedQuery.ThenBy(c => c.Invoices.Sum(i => (decimal?)i.Total) ?? 0));
                }
                else if (sort.Column == Loc.Column_Date)
                {
                    // Date sorts on CreatedAt, which CreateAsync stamps in UTC.
                    orderedQuery = orderedQuery == null 
                        ? (sort.Descending ? queryable.OrderByDescending(c => c.CreatedAt) : queryable.OrderBy(c => c.CreatedAt))
                        : (sort.Descending ? orderedQuery.ThenByDescending(c => c.CreatedAt) : orderedQuery.ThenBy(c => c.CreatedAt));
                }
            }
            // The query is replaced only when at least one column was recognized. If none was, the
            // filters stay and the rows keep whatever order the database returns.
            if (orderedQuery != null) queryable = orderedQuery;
        }
        else
        {
            // With no sort list, rows are ordered by name ascending.
            queryable = queryable.OrderBy(c => c.Name);
        }

        // The count is taken after filtering but before Skip and Take, so it is the total across
        // all pages.
        var totalCount = await queryable.CountAsync();
        
        // The page is 1-based: page 3 with a size of 20 skips 40 rows and takes up to 20.
        var customers = await queryable
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync();

        return (customers, totalCount);
    }

    public async Task<Customer?> GetByIdAsync(int id)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // There is no IsActive filter, so a deactivated customer is found by id too. Invoices and
        // debt payments are loaded with it, and an unknown id gives null.
        return await context.Customers.AsNoTracking()
            .Include(c => c.Invoices)
            .Include(c => c.DebtPayments)
            .FirstOrDefaultAsync(c => c.Id == id);
    }

    /// <summary>
    /// Steps run in this order: validation, the signed-in user check, name and phone uniqueness
    /// among active customers, one save, then the audit entry.
    /// </summary>
    public async Task<Customer> CreateAsync(Customer customer)
    {
        var validationResult = await _validator.ValidateAsync(customer);
        if (!validationResult.IsValid)
            throw new FluentValidation.ValidationException(validationResult.Errors);

        if (_authService.CurrentUser == null)
            throw new UnauthorizedAccessException(_localizer.Get("Customer_Legacy_172"));

        // The name is compared exactly as given, without trimming, so "Ann " and "Ann" count as
        // different names. The name belonging to a deactivated customer can be taken again.
        using var context = await _contextFactory.CreateDbContextAsync();
        
        // Validation for Name (Active only)
        if (await context.Customers.AnyAsync(c => c.Name == customer.Name && c.IsActive))
            throw new Exception(_localizer.Get("Customer_Legacy_173"));

        // A null or empty phone skips the check, so any number of customers may have no phone.
        if (!string.IsNullOrEmpty(customer.Phone) && await context.Customers.AnyAsync(c => c.Phone == customer.Phone && c.IsActive))
             throw new Exception(_localizer.Get("Customer_Legacy_085"));

        // CreatedAt is stamped in UTC and overwrites any value the caller set.
        customer.CreatedAt = DateTime.UtcNow;
        // The ledger recomputes TotalDebt from its lines: a debt given at creation is its opening line.
        if (customer.TotalDebt != 0)
            customer.DebtAdjustments.Add(new DebtAdjustment { Amount = customer.TotalDebt, Kind = DebtAdjustmentKind.Opening, Reason = DebtAdjustmentKind.Opening, UserId = _authService.CurrentUser.Id });
        // Adding the customer also inserts the entities reachable through its DebtAdjustments
        // navigation, so the opening adjustment gets the new customer's key in the same
        // SaveChanges. TotalDebt itself is saved as the caller gave it.
        context.Customers.Add(customer);
        await context.SaveChangesAsync();

        // The diff runs against a fresh Customer, so every populated field shows as a new value.
        // It runs after the save, so customer.Id is already the database-assigned key.
        var (_, newVals) = JalneVik.Application.Helpers.AuditHelper.GetChanges(new Customer(), customer);
        await _auditService.LogAsync(AuditActionType.CustomerCreate, nameof(Customer), customer.Id.ToString(), 
            _localizer.Get("Customer_Legacy_086", "en"), null, newVals);

        return customer;
    }

    public async Task<Customer> UpdateAsync(Customer customer)
    {
        var validationResult = await _validator.ValidateAsync(customer);
        if (!validationResult.IsValid)
            throw new FluentValidation.ValidationException(validationResult.Errors);

        if (_authService.CurrentUser == null)
            throw new UnauthorizedAccessException(_localizer.Get("Customer_Legacy_174"));

        using var context = await _contextFactory.CreateDbContextAsync();
        
        // Validation for Name (Active only, exclude self)
        if (await context.Customers.AnyAsync(c => c.Id != customer.Id && c.Name == customer.Name && c.IsActive))
            throw new Exception(_localizer.Get("Customer_Legacy_175"));

        // Both uniqueness checks exclude the customer's own row, so saving a customer under its
        // current name or phone passes.
        if (!string.IsNullOrEmpty(customer.Phone) && await context.Customers.AnyAsync(c => c.Id != customer.Id && c.Phone == customer.Phone && c.IsActive))
             throw new Exception(_localizer.Get("Customer_Legacy_085"));

        // The stored row is read untracked. This lets the later Update attach the caller's
        // instance without a second tracked instance of the same key.
        var existing = await context.Customers.AsNoTracking().FirstOrDefaultAsync(c => c.Id == customer.Id);
        // An unknown id is detected only after the uniqueness queries have run, and it throws a
        // plain Exception.
        if (existing == null) throw new Exception("Customer not found");

        // The diff compares the stored row with the incoming values before UpdatedAt is set, so
        // the timestamp is not part of the change set.
        var (oldVals, newVals) = JalneVik.Application.Helpers.AuditHelper.GetChanges(existing, customer);

        customer.UpdatedAt = DateTime.UtcNow;
        // Update marks every column of the incoming object as modified. All fields, including
        // TotalDebt, IsActive and CreatedAt, are written exactly as the caller sent them.
        context.Customers.Update(customer);
        await context.SaveChangesAsync();

        await _auditService.LogAsync(AuditActionType.CustomerEdit, nameof(Customer), customer.Id.ToString(), 
            string.Format(_localizer.Get("Audit_ModifyCustomerFormat", "en"), customer.Name), oldVals, newVals);

        return customer;
    }

    public async Task DeleteAsync(int id) // "Delete" here is now "Deactivate"
    {
        if (_authService.CurrentUser == null)
            throw new UnauthorizedAccessException(_localizer.Get("Customer_Legacy_177"));

        using var context = await _contextFactory.CreateDbContextAsync();
        // FindAsync returns a tracked entity, so only the changed columns are written on save. An
        // unknown id does nothing and writes no audit entry.
        var customer = await context.Customers.FindAsync(id);
        if (customer != null)
        {
            // Soft Delete
            customer.IsActive = false;
            customer.UpdatedAt = DateTime.UtcNow;
            await context.SaveChangesAsync();

            // The snapshot is built after the save, but deactivation leaves Name, Phone and
            // TotalDebt untouched, so it still shows the values the customer had.
            var oldValues = new { customer.Name, customer.Phone, customer.TotalDebt };
            await _auditService.LogAsync(AuditActionType.CustomerDelete, nameof(Customer), customer.Id.ToString(), 
                _localizer.Get("Customer_Legacy_178", "en"), System.Text.Json.JsonSerializer.Serialize(oldValues));
        }
    }

    /// <summary>
    /// Sums Total over every invoice of the customer, with no status, deletion or returns filter.
    /// </summary>
    public async Task<decimal> GetTotalPurchasesAsync(int customerId)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Invoices.AsNoTracking()
            .Where(i => i.CustomerId == customerId)
            .SumAsync(i => i.Total);
    }

    /// <summary>
    /// Looks up the drawer session before the transaction starts. Inside one transaction it then
    /// saves the payment, lowers TotalDebt and books a drawer entry when a session is open. The
    /// audit entry is written only after the commit.
    /// </summary>
    public async Task RecordPaymentAsync(int customerId, decimal amount, string? notes = null, int userId = 1)
    {
        var currentUser = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get("Customer_Legacy_179"));

        using var context = await _contextFactory.CreateDbContextAsync();
        var session = await _cashDrawerService.GetCurrentSessionAsync(currentUser.Id);

        using var transaction = await context.Database.BeginTransactionAsync();
        try
        {
            var customer = await context.Customers.FindAsync(customerId);
            if (customer == null) throw new ArgumentException("Customer not found");
            // An amount above the debt is cut down to the debt, or to 0 when the debt is negative.
            // Paying 80 on a debt of 50 records 50, and any payment on a debt of -10 records 0.
            if (amount > customer.TotalDebt) amount = Math.Max(customer.TotalDebt, 0);

            // 1. Create Debt Payment
            var payment = new DebtPayment
            {
                CustomerId = customerId,
                Amount = amount,
                PaymentDate = DateTime.UtcNow,
                UserId = currentUser.Id,
                Notes = notes
            };
            context.DebtPayments.Add(payment);

            // 2. Update Customer Debt
            customer.TotalDebt -= amount;
            // A negative result is set to 0. With a starting debt of -10 and a payment of 5,
            // amount becomes 0 and the balance ends at 0.
            if (customer.TotalDebt < 0) customer.TotalDebt = 0;

            // This save assigns payment.Id, which the drawer row below links to.
            await context.SaveChangesAsync();

            // 3. Create Cash Drawer Transaction (if session is open)
            if (session != null)
            {
                // The drawer amount is the possibly clamped value, so the drawer receives what was
                // recorded, not what the caller passed in.
                var cashDrawerTransaction = new CashDrawerTransaction
                {
                    CashDrawerSessionId = session.Id,
                    Amount = amount, // Positive for payment in
                    Type = CashDrawerTransactionType.DebtPayment,
                    Reason = string.Format(_localizer.Get("Customer_Legacy_087", "en"), customer.Name),
                    Date = DateTime.UtcNow,
                    UserId = currentUser.Id.ToString(),
                    UserName = currentUser.FullName,
                    DebtPaymentId = payment.Id
                };
                context.CashDrawerTransactions.Add(cashDrawerTransaction);
                await context.SaveChangesAsync();
            }

            await transaction.CommitAsync();
            
            // NewDebt is the balance after the subtraction and the floor at zero.
            var newValues = System.Text.Json.JsonSerializer.Serialize(new { Customer = customer.Name, Amount = amount, NewDebt = customer.TotalDebt, Notes = notes, Timestamp = DateTime.UtcNow });
            await _auditService.LogExplicitAsync(currentUser.Id, "User", AuditActionType.CustomerPaymentRecord, nameof(Customer), customer.Id.ToString(), 
                string.Format(_localizer.Get("Customer_Legacy_087", "en"), customer.Name), null, newValues);
        }
        catch (Exception)
        {
            // Any failure before the commit undoes the payment, the debt change and the drawer row
            // together, and the exception is rethrown to the caller.
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Runs in one transaction: it restores the balance, optionally books a negative drawer entry,
    /// flags the payment and appends a note, then lets the ledger settle. The audit entry follows
    /// the commit.
    /// </summary>
    public async Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = null)
    {
        var currentUser = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get("Customer_Legacy_088"));

        using var context = await _contextFactory.CreateDbContextAsync();
        var session = await _cashDrawerService.GetCurrentSessionAsync(currentUser.Id);

        using var transaction = await context.Database.BeginTransactionAsync();
        try
        {
            // A missing payment or one already voided stops the method before any change, so each
            // payment can be voided at most once.
            var payment = await context.DebtPayments.FindAsync(paymentId);
            if (payment == null) throw new ArgumentException("Payment not found");
            if (payment.IsVoided) throw new InvalidOperationException("Payment is already voided");

            var customer = await context.Customers.FindAsync(payment.CustomerId);
            
            // 1. Revert Customer Debt
            if (customer != null)
            {
                // The voided amount is added back to the stored balance. If the customer row is
                // gone, this step is skipped.
                customer.TotalDebt += payment.Amount;
            }

            // 2. Create Negative Cash Drawer Transaction (Refund) if session is open
            if (session != null)
            {
                // The reversal is booked whenever the voiding user has an open session, whether or
                // not the original payment had a drawer row. A 50.00 payment produces a -50.00
                // entry.
                var refundTransaction = new CashDrawerTransaction
                {
                    CashDrawerSessionId = session.Id,
                    Amount = -payment.Amount, // Negative
                    Type = CashDrawerTransactionType.VoidCustomerPayment,
                    Reason = string.Format(_localizer.Get("Customer_Legacy_089", "en"), customer?.Name ?? _localizer.Get("CashDrawer_Legacy_168", "en")) + " - " + reason,
                    Date = DateTime.UtcNow,
                    UserId = currentUser.Id.ToString(),
                    UserName = currentUser.FullName,
                    DebtPaymentId = payment.Id
                };
                context.CashDrawerTransactions.Add(refundTransaction);
            }

            // 3. Mark as Voided
            payment.IsVoided = true;
            // We append to notes if any
            var timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm");
            // The note names the voiding user, a minute-precision UTC timestamp and the reason.
            // The code below appends it on a new line when notes already exist.
            var voidNote = $"[Voided by {currentUser.FullName} on {timestamp}: {reason}]";
            if (string.IsNullOrEmpty(payment.Notes))
                payment.Notes = voidNote;
            else
                payment.Notes += "\n" + voidNote;

            // Saving before the ledger step lets it see the IsVoided flag and the restored
            // balance.
            await context.SaveChangesAsync();
            // The ledger takes the voided payment off the invoices and debts it had settled.
            await CustomerLedger.SettleAsync(context, payment.CustomerId);
            // This second save persists whatever the ledger step changed, before the commit.
            await context.SaveChangesAsync();
            await transaction.CommitAsync();

            var newValues = System.Text.Json.JsonSerializer.Serialize(new { Reason = reason, RefundedAmount = payment.Amount, Timestamp = DateTime.UtcNow });
            await _auditService.LogExplicitAsync(currentUser.Id, "User", AuditActionType.CustomerPaymentVoid, nameof(DebtPayment), paymentId.ToString(), 
                string.Format(_localizer.Get("Customer_Legacy_089", "en"), customer?.Name ?? _localizer.Get("CashDrawer_Legacy_168", "en")), null, newValues);
        }
        catch (Exception)
        {
            // Any failure before the commit undoes the balance change, the drawer reversal and the
            // void flag together.
            await transaction.RollbackAsync();
            throw;
        }
    }
}
