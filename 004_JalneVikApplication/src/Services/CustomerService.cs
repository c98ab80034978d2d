/*
 * Handles customer reads, paged filtering and sorting, creation, editing and soft deletion, and
 * records and voids debt payments. Every public method opens its own short-lived context from the
 * factory and disposes it before returning, so no context or tracked entity is shared between
 * calls. Writes that touch debt follow one order inside a database transaction: insert the debt
 * row, save it, let CustomerLedger.SettleAsync recompute the customer's cached TotalDebt, save
 * again, then commit. Cash drawer entries go into that same transaction when the current user has
 * a drawer session. Audit entries are written only after the commit.
 */
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Core.Localization;
using JalneVik.Infrastructure.Ledger;

namespace JalneVik.Application.Services;

/// <summary>
/// The class keeps no state of its own beyond the injected services, and no context outlives a
/// single method call.
/// </summary>
public class CustomerService(
    IDbContextFactory<JalneVik.Infrastructure.Data.JalneVikDbContext> contextFactory,
    IAuditService auditService,
    IAuthService authService,
    ICashDrawerService cashDrawerService,
    IValidator<Customer> validator,
    IStringLocalizer localizer)
    : ICustomerService
{
    /// <summary>
    /// Returns only active customers, untracked and sorted by name.
    /// </summary>
    public async Task<IEnumerable<Customer>> GetAllAsync()
    {
        using var context = await contextFactory.CreateDbContextAsync();
        return await context.Customers
            .AsNoTracking()
            .Where(c => c.IsActive)
            .OrderBy(c => c.Name)
            .ToListAsync();
    }

    /// <summary>
    /// Returns the same set as GetAllAsync, but with Invoices loaded so callers can build
    /// per-customer figures without another query.
    /// </summary>
    public async Task<IEnumerable<Customer>> GetAllWithStatsAsync()
    {
        using var context = await contextFactory.CreateDbContextAsync();
        return await context.Customers
            .AsNoTracking()
            .Include(c => c.Invoices)
            .Where(c => c.IsActive)
            .OrderBy(c => c.Name)
            .ToListAsync();
    }

    public async Task<IEnumerable<Customer>> SearchAsync(string query)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        // A null, empty or whitespace query falls back to the full active list.
        if (string.IsNullOrWhiteSpace(query))
            return await GetAllAsync();

        // Matches active customers whose name, or whose phone when it is non-null, fits the LIKE
        // pattern built from Loc.LikePattern and the untrimmed query.
        return await context.Customers
            .AsNoTracking()
            .Where(c => c.IsActive && (EF.Functions.Like(c.Name, string.Format(Loc.LikePattern, query)) || (c.Phone != null && EF.Functions.Like(c.Phone, string.Format(Loc.LikePattern, query)))))
            .OrderBy(c => c.Name)
            .ToListAsync();
    }

    /// <summary>
    /// Returns one page plus the count of all filtered rows. The page number is 1-based: page 3
    /// with pageSize 20 skips 40 rows and takes the next 20. Unlike the other reads, this query is
    /// tracked and includes Invoices.
    /// </summary>
    public async Task<(IEnumerable<Customer> Items, int TotalCount)> GetPagedCustomersAsync(string search, string statusFilter, string debtFilter, List<(string Column, bool Descending)>? sorts, int page, int pageSize)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        IQueryable<Customer> query = context.Customers.Include(c => c.Invoices);

        // Filters are compared against localized labels. Any status value other than the inactive
        // label, including null, keeps active customers only, so inactive customers appear only
        // when statusFilter equals Loc.Status_Inactive.
        if (statusFilter == Loc.Status_Active)
        {
            query = query.Where(c => c.IsActive);
        }
        else if (statusFilter == Loc.Status_Inactive)
        {
            query = query.Where(c => !c.IsActive);
        }
        else
        {
            query = query.Where(c => c.IsActive);
        }

        // This filter uses the cached TotalDebt column. An unrecognized debt value applies no debt
        // filter at all.
        if (debtFilter == Loc.Debt_WithDebt)
        {
            query = query.Where(c => c.TotalDebt > 0);
        }
        else if (debtFilter == Loc.Debt_NoDebt)
        {
            query = query.Where(c => c.TotalDebt == 0);
        }

        // The search text is trimmed and matched as a substring of the name, phone or address.
        // Rows with a null phone or address never match on that field.
        if (!string.IsNullOrWhiteSpace(search))
        {
            var s = search.Trim();
            query = query.Where(c => c.Name.Contains(s) || (c.Phone != null && c.Phone.Contains(s)) || (c.Address != null && c.Address.Contains(s)));
        }

        // Sorts are applied in list order: the first recognized column becomes OrderBy and later
        // ones become ThenBy. Unknown columns are skipped. If no column is recognized,
        // orderedQuery stays null and the query keeps no ordering.
        if (sorts != null && sorts.Count > 0)
        {
            IOrderedQueryable<Customer>? orderedQuery = null;
            foreach (var sort in sorts)
            {
                if (sort.Column == Loc.Column_Name)
                {
                    if (orderedQuery == null)
                    {
                        orderedQuery = !sort.Descending ? query.OrderBy(c => c.Name) : query.OrderByDescending(c => c.Name);
                    }
                    else
                    {
                        orderedQuery = !sort.Descending ? orderedQuery.ThenBy(c => c.Name) : orderedQuery.ThenByDescending(c => c.Name);
                    }
                }
                else if (sort.Column == Loc.Column_Debt)
                {
                    if (orderedQuery == null)
                    {
                        orderedQuery = !sort.Descending ? query.OrderBy(c => c.TotalDebt) : query.OrderByDescending(c => c.TotalDebt);
                    }
                    else
                    {
                        orderedQuery = !sort.Descending ? orderedQuery.ThenBy(c => c.TotalDebt) : orderedQuery.ThenByDescending(c => c.TotalDebt);
                    }
                }
                else if (sort.Column == Loc.Column_Sold)
                {
                    if (orderedQuery == null)
                    {
                        // "Sold" is the sum of invoice Totals. The cast to decimal? makes a
                        // customer with no invoices sum to null, which ?? turns into 0. For
                        // example, invoices of 10 and 15.5 sort as 25.5, and no invoices sort as
                        // 0.
                        orderedQuery = !sort.Descending ? query.OrderBy(c => c.Invoices.Sum(i => (decimal?)i.Total) ?? 0m) : query.OrderByDescending(c => c.Invoices.Sum(i => (decimal?)i.Total) ?? 0m);
                    }
                    else
                    {
                        orderedQuery = !sort.Descending ? orderedQuery.ThenBy(c => c.Invoices.Sum(i => (decimal?)i.Total) ?? 0m) : orderedQuery.ThenByDescending(c => c.Invoices.Sum(i => (decimal?)i.Total) ?? 0m);
                    }
                }
                else if (sort.Column == Loc.Column_Date)
                {
                    if (orderedQuery == null)
                    {
                        orderedQuery = !sort.Descending ? query.OrderBy(c => c.CreatedAt) : query.OrderByDescending(c => c.CreatedAt);
                    }
                    else
                    {
                        orderedQuery = !sort.Descending ? orderedQuery.ThenBy(c => c.CreatedAt) : orderedQuery.ThenByDescending(c => c.CreatedAt);
                    }
                }
            }
            if (orderedQuery != null) query = orderedQuery;
        }
        else
        {
            // With no sort list, the results are ordered by name.
            query = query.OrderBy(c => c.Name);
        }

        // The count runs before Skip and Take, so it covers every match and not just the current
        // page.
        var count = await query.CountAsync();
        var items = await query.Skip((page - 1) * pageSize).Take(pageSize).ToListAsync();

        return (items, count);
    }

    /// <summary>
    /// Untracked, with invoices and debt payments loaded. Inactive customers are returned too, and
    /// the result is null when the id does not exist.
    /// </summary>
    public async Task<Customer?> GetByIdAsync(int id)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        return await context.Customers
            .AsNoTracking()
            .Include(c => c.Invoices)
            .Include(c => c.DebtPayments)
            .FirstOrDefaultAsync(c => c.Id == id);
    }

    public async Task<Customer> CreateAsync(Customer customer)
    {
        // Validation runs before the authentication check, so invalid input throws
        // ValidationException even for a caller who is not signed in.
        var result = await validator.ValidateAsync(customer);
        if (!result.IsValid) throw new ValidationException(result.Errors);

        var currentUser = authService.CurrentUser;
        if (currentUser == null) throw new UnauthorizedAccessException(localizer.Get(JalneVik.Core.Localization.Loc.Erroruserisnotauthenticated));
        // A nonzero starting debt also requires the permission checked by AccessGuard; a zero debt
        // needs only authentication.
        if (customer.TotalDebt != 0) global::Validation.AccessGuard.RequirePermission(authService, localizer, JalneVik.Core.Localization.Loc.Customerswithadebtaremustbecreated);

        using var context = await contextFactory.CreateDbContextAsync();

        // The name is trimmed, and a null name becomes empty.
        customer.Name = customer.Name?.Trim() ?? string.Empty;
        if (string.IsNullOrEmpty(customer.Name))
        {
            // A blank name is replaced with the localized Customer template formatted with the
            // highest Id plus one. The number keeps rising until no customer, active or not, has
            // that name. For example, with a max Id of 41 the first try uses 42 and the next uses
            // 43; an empty table starts at 1.
            var maxId = await context.Customers.MaxAsync(c => (int?)c.Id) ?? 0;
            var nextId = maxId + 1;
            customer.Name = string.Format(localizer.Get(JalneVik.Core.Localization.Loc.Customer), nextId++);
            while (await context.Customers.AnyAsync(c => c.Name == customer.Name)) customer.Name = string.Format(localizer.Get(JalneVik.Core.Localization.Loc.Customer), nextId++);
        }

        // Name uniqueness is checked among active customers only, so a name held by an inactive
        // customer can be reused.
        if (await context.Customers.AnyAsync(c => c.Name == customer.Name && c.IsActive))
            throw new Exception(localizer.Get(JalneVik.Core.Localization.Loc.Acustomerwiththisnamealreadyexists));

        // Phone uniqueness is checked the same way, and only when a phone is given.
        if (!string.IsNullOrEmpty(customer.Phone))
        {
            if (await context.Customers.AnyAsync(c => c.Phone == customer.Phone && c.IsActive))
                throw new Exception(localizer.Get(JalneVik.Core.Localization.Loc.Acustomerwiththisphonenumberalreadyexists));
        }

        // Id and the child collections are reset so Add inserts a fresh row without any entities
        // attached by the caller.
        customer.CreatedAt = DateTime.UtcNow;
        customer.Id = 0;
        customer.Invoices = new List<Invoice>();
        customer.DebtPayments = new List<DebtPayment>();
        customer.DebtAdjustments = new List<DebtAdjustment>();

        // Migrate legacy cached debt: move it into a migration adjustment
        var legacyDebt = Math.Round(customer.TotalDebt, 2, MidpointRounding.AwayFromZero);
        // The caller's TotalDebt is rounded to two places, away from zero (10.005 becomes 10.01).
        // The cached field is then zeroed so the balance can only come from the ledger adjustment
        // below.
        customer.TotalDebt = 0;

        // One transaction covers the insert, the opening adjustment and the settle step, so a
        // failure in any of them leaves no partly created customer.
        using var transaction = await context.Database.BeginTransactionAsync();

        context.Customers.Add(customer);
        // Saving here assigns customer.Id, which the adjustment needs as its CustomerId.
        await context.SaveChangesAsync();

        if (legacyDebt != 0)
        {
            // The starting balance is recorded as an Opening adjustment under the current user.
            context.DebtAdjustments.Add(new DebtAdjustment
            {
                CustomerId = customer.Id,
                Amount = legacyDebt,
                Kind = DebtAdjustmentKind.Opening,
                Reason = localizer.Get(Loc.Migratedfromlegacycacheddebt, Loc.CurrentLanguageCode),
                Date = DateTime.UtcNow,
                UserId = currentUser.Id
            });
            await context.SaveChangesAsync();

            // Recompute the cached balance from the ledger.
            await CustomerLedger.SettleAsync(context, customer.Id);
            // Persists the changes that SettleAsync made to the tracked entities.
            await context.SaveChangesAsync();
        }

        // The audit entry is written after the commit, so a failure in the audit step does not
        // undo the new customer.
        await transaction.CommitAsync();

        // Diffing against a blank Customer gives every set property as a new value. The old values
        // are dropped and logged as null.
        var (_, newValues) = JalneVik.Application.Helpers.AuditHelper.GetChanges(new Customer(), customer);
        await auditService.LogAsync(AuditActionType.CustomerCreate, Loc.AuditEntityCustomer, customer.Id.ToString(), localizer.Get(Loc.Createanewcustomer, Loc.CurrentLanguageCode), null, newValues);
        return customer;
    }

    public async Task<Customer> UpdateAsync(Customer customer)
    {
        var result = await validator.ValidateAsync(customer);
        if (!result.IsValid) throw new ValidationException(result.Errors);

        if (authService.CurrentUser == null) throw new UnauthorizedAccessException(localizer.Get(JalneVik.Core.Localization.Loc.Erroruserisnotauthenticated));
        using var context = await contextFactory.CreateDbContextAsync();

        customer.Name = customer.Name?.Trim() ?? string.Empty;
        if (string.IsNullOrEmpty(customer.Name))
        {
            // A blank name keeps the stored name. If the id does not exist, the name becomes empty
            // and the lookup below throws not-found.
            customer.Name = await context.Customers.Where(c => c.Id == customer.Id).Select(c => c.Name).FirstOrDefaultAsync() ?? string.Empty;
        }

        // The uniqueness checks exclude the customer being edited and look only at other active
        // customers.
        if (await context.Customers.AnyAsync(c => c.Id != customer.Id && c.Name == customer.Name && c.IsActive))
            throw new Exception(localizer.Get(JalneVik.Core.Localization.Loc.Acustomerwiththisnamealreadyexists));

        if (!string.IsNullOrEmpty(customer.Phone))
        {
            if (await context.Customers.AnyAsync(c => c.Id != customer.Id && c.Phone == customer.Phone && c.IsActive))
                throw new Exception(localizer.Get(JalneVik.Core.Localization.Loc.Acustomerwiththisphonenumberalreadyexists));
        }

        // The existing row is loaded with tracking, because SetValues and the old-values diff both
        // need it.
        var old = await context.Customers.FirstOrDefaultAsync(c => c.Id == customer.Id);
        if (old == null) throw UserErrors.WithText<Exception>(new Exception(Loc.Customernotfound), Loc.NotFound_Customer);

        // Debt is never edited here; preserve it and keep it recomputable from the ledger.
        customer.TotalDebt = old.TotalDebt;
        // TotalDebt has just been forced back to the stored value. Deactivating through an edit is
        // refused unless that stored balance is exactly zero.
        if (old.IsActive && !customer.IsActive)
        {
            EnsureNoDebt(old.Name, old.TotalDebt);
        }

        // The diff is taken before UpdatedAt is stamped on the incoming customer.
        var (oldValues, newValues) = JalneVik.Application.Helpers.AuditHelper.GetChanges(old, customer);
        customer.UpdatedAt = DateTime.UtcNow;
        // SetValues copies every scalar property of the incoming customer, including IsActive and
        // CreatedAt, onto the tracked row. Navigation collections are not copied.
        context.Entry(old).CurrentValues.SetValues(customer);
        await context.SaveChangesAsync();

        await auditService.LogAsync(AuditActionType.CustomerEdit, Loc.AuditEntityCustomer, customer.Id.ToString(), string.Format(localizer.Get(JalneVik.Core.Localization.Loc.Editcustomer, Loc.CurrentLanguageCode), customer.Name), oldValues, newValues);

        return customer;
    }

    /// <summary>
    /// Any nonzero balance, positive or negative, blocks the change. The message shows the name and
    /// the amount formatted with Amt.Fmt.
    /// </summary>
    private void EnsureNoDebt(string name, decimal debt)
    {
        if (debt != 0)
        {
            throw new BusinessRuleException(string.Format(localizer.Get(JalneVik.Core.Localization.Loc.Thecustomerhasanoutstandingbalanceeur), name, debt.ToString(Amt.Fmt)));
        }
    }

    /// <summary>
    /// Deletion is soft: IsActive becomes false, and a balance must be zero first. An unknown id
    /// returns without an error or an audit entry.
    /// </summary>
    public async Task DeleteAsync(int id)
    {
        if (authService.CurrentUser == null) throw new UnauthorizedAccessException(localizer.Get(JalneVik.Core.Localization.Loc.Erroruserisnotauthenticated));
        using var context = await contextFactory.CreateDbContextAsync();
        var customer = await context.Customers.FindAsync(id);
        if (customer != null)
        {
            EnsureNoDebt(customer.Name, customer.TotalDebt);
            customer.IsActive = false;
            customer.UpdatedAt = DateTime.UtcNow;
            await context.SaveChangesAsync();

            // The name, phone and debt are captured as the audit's old values.
            var summary = System.Text.Json.JsonSerializer.Serialize(new { customer.Name, customer.Phone, customer.TotalDebt });
            await auditService.LogAsync(AuditActionType.CustomerDelete, Loc.AuditEntityCustomer, customer.Id.ToString(), localizer.Get(JalneVik.Core.Localization.Loc.Deletecustomer, Loc.CurrentLanguageCode), summary, null);
        }
    }

    /// <summary>
    /// Sums Total minus ReturnedAmount over the customer's non-deleted invoices with Status 0,
    /// giving 0 when none match.
    /// </summary>
    public async Task<decimal> GetTotalPurchasesAsync(int customerId)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        return await context.Invoices
            .AsNoTracking()
            .Where(i => i.CustomerId == customerId && i.Status == 0 && !i.IsDeleted)
            .SumAsync(i => i.Total - i.ReturnedAmount);
    }

    public async Task RecordPaymentAsync(int customerId, decimal amount, string? notes = null, int userId = 1)
    {
        // The amount is rounded before the check, so 0.004 becomes 0 and is rejected, and 10.005
        // becomes 10.01.
        amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
        if (amount <= 0) throw UserErrors.WithText<ArgumentException>(new ArgumentException(Loc.Paymentamountmustbegreaterthanzero), Loc.Amount_Must_Be_Greater_Than_Zero);

        var currentUser = authService.CurrentUser;
        if (currentUser == null) throw new UnauthorizedAccessException(localizer.Get(JalneVik.Core.Localization.Loc.Erroruserisnotauthenticated));
        global::Validation.AccessGuard.RequirePermission(authService, localizer, JalneVik.Core.Localization.Loc.Customerpaymentsareadminonlyrefundorchangetheprice);

        using var context = await contextFactory.CreateDbContextAsync();
        // The drawer session is looked up before the transaction starts. A null session means no
        // cash drawer entry is written.
        var currentSession = await cashDrawerService.GetCurrentSessionAsync(currentUser.Id);

        using var transaction = await context.Database.BeginTransactionAsync();
        // This flag stops the catch block from rolling back after a successful commit, for example
        // when audit logging throws. The exception still propagates either way.
        var committed = false;
        try
        {
            var customer = await context.Customers.FindAsync(customerId);
            if (customer == null) throw UserErrors.WithText<ArgumentException>(new ArgumentException(Loc.Invalidcustomer), Loc.Invalid_Customer);

            // The rounded amount is passed to AmountValidator together with the cached TotalDebt
            // before anything is written.
            global::Validation.AmountValidator.EnsureNotExceeds(amount, customer.TotalDebt, localizer);

            var payment = new DebtPayment
            {
                CustomerId = customerId,
                Amount = amount,
                PaymentDate = DateTime.UtcNow,
                UserId = currentUser.Id,
                Notes = notes
            };
            context.DebtPayments.Add(payment);
            // Saving before the settle step lets the ledger see the payment and assigns
            // payment.Id, which the drawer entry uses.
            await context.SaveChangesAsync();

            // Recompute the cached balance from the ledger.
            await CustomerLedger.SettleAsync(context, customerId);
            await context.SaveChangesAsync();

            // The drawer entry records the positive payment amount as a DebtPayment and links it
            // to the payment row.
            if (currentSession != null)
            {
                var tx = new CashDrawerTransaction
                {
                    CashDrawerSessionId = currentSession.Id,
                    Amount = amount,
                    Type = CashDrawerTransactionType.DebtPayment,
                    Reason = string.Format(localizer.Get(Loc.Paymentforcustomer, Loc.CurrentLanguageCode), customer.Name),
                    Date = DateTime.UtcNow,
                    UserId = currentUser.Id.ToString(),
                    UserName = currentUser.FullName,
                    DebtPaymentId = payment.Id
                };
                context.CashDrawerTransactions.Add(tx);
                await context.SaveChangesAsync();
            }

            await transaction.CommitAsync();
            committed = true;

            // NewBalance reads customer.TotalDebt as it stands after the settle step, and it is
            // logged only after the commit.
            var paymentInfo = System.Text.Json.JsonSerializer.Serialize(new { Customer = customer.Name, Amount = amount, NewBalance = customer.TotalDebt, Notes = notes, Date = DateTime.UtcNow });
            await auditService.LogExplicitAsync(currentUser.Id, Loc.User, AuditActionType.CustomerPaymentRecord, Loc.AuditEntityCustomer, customer.Id.ToString(), string.Format(localizer.Get(JalneVik.Core.Localization.Loc.Paymentforcustomer, Loc.CurrentLanguageCode), customer.Name), null, paymentInfo);
        }
        catch
        {
            if (!committed) await transaction.RollbackAsync();
            throw;
        }
    }

    public async Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = null)
    {
        var currentUser = authService.CurrentUser;
        if (currentUser == null) throw new UnauthorizedAccessException(localizer.Get(JalneVik.Core.Localization.Loc.Erroruserisnotauthenticated));
        global::Validation.AccessGuard.RequirePermission(authService, localizer, JalneVik.Core.Constants.PermissionKeys.CustomerVoidPayment);
        using var context = await contextFactory.CreateDbContextAsync();

        // The session always comes from the authenticated user.
        var currentSession = await cashDrawerService.GetCurrentSessionAsync(currentUser.Id);

        using var transaction = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            var payment = await context.DebtPayments.FindAsync(paymentId);
            if (payment == null) throw UserErrors.WithText<ArgumentException>(new ArgumentException(Loc.Paymentnotfound), Loc.NotFound_Payment);
            // An already voided payment is rejected, so no payment can be reversed twice.
            if (payment.IsVoided) throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(Loc.Thispaymenthasalreadybeenvoided), Loc.AlreadyVoided_Payment);

            // The customer may be null here; the names in the reason and the audit entry then fall
            // back to the localized Unknown.
            var customer = await context.Customers.FindAsync(payment.CustomerId);

            // A reversing drawer entry is written only when there is a session and
            // DrawerCash.CameIn reports the payment as cash. The amount is negated, so a 25.00
            // payment becomes -25.00.
            if (currentSession != null && JalneVik.Application.Helpers.DrawerCash.CameIn(payment))
            {
                var tx = new CashDrawerTransaction
                {
                    CashDrawerSessionId = currentSession.Id,
                    Amount = -payment.Amount,
                    Type = CashDrawerTransactionType.VoidCustomerPayment,
                    Reason = string.Format(localizer.Get(Loc.Changecancellationofpaymentforclient, Loc.CurrentLanguageCode), customer?.Name ?? localizer.Get(Loc.Unknown, Loc.CurrentLanguageCode)) + Loc.VoidReasonColon + reason,
                    Date = DateTime.UtcNow,
                    UserId = currentUser.Id.ToString(),
                    UserName = currentUser.FullName,
                    DebtPaymentId = payment.Id
                };
                context.CashDrawerTransactions.Add(tx);
            }

            // Voiding only sets a flag and keeps the row, and the balance is then recomputed from
            // the ledger.
            payment.IsVoided = true;
            var voidDate = DateTime.UtcNow.ToString(Fmt.DateTime);
            var voidNote = $"[{Loc.VoidedDateTimeNote}]: {currentUser.FullName} {Loc.OnWord} {voidDate}. {Loc.ReasonLabel}: {reason}";
            // The void note is appended on a new line, so earlier notes are kept.
            if (string.IsNullOrEmpty(payment.Notes))
            {
                payment.Notes = voidNote;
            }
            else
            {
                payment.Notes += "\n" + voidNote;
            }
            // Saving before the settle step lets the ledger see the voided flag.
            await context.SaveChangesAsync();

            // Recompute the cached balance from the ledger.
            await CustomerLedger.SettleAsync(context, payment.CustomerId);
            await context.SaveChangesAsync();

            await transaction.CommitAsync();
            committed = true;

            // The void is audited against the payment id, after the commit.
            var voidInfo = System.Text.Json.JsonSerializer.Serialize(new { Reason = reason, Amount = payment.Amount, Date = DateTime.UtcNow });
            await auditService.LogExplicitAsync(currentUser.Id, Loc.User, AuditActionType.CustomerPaymentVoid, Loc.AuditEntityPayment, paymentId.ToString(), string.Format(localizer.Get(Loc.Changecancellationofpaymentforclient, Loc.CurrentLanguageCode), customer?.Name ?? localizer.Get(Loc.Unknown, Loc.CurrentLanguageCode)), null, voidInfo);
        }
        catch
        {
            if (!committed) await transaction.RollbackAsync();
            throw;
        }
    }
}
