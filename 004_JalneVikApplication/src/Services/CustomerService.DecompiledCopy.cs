/*
 * Manages customer records and their debt: it reads, searches and pages active customers, creates
 * and updates them with validation and uniqueness checks, deactivates them, and records or voids
 * debt payments. Every public method opens its own short-lived database context from the factory
 * and disposes it on return, so no tracked state is shared between calls. The write paths that
 * change money follow one order: save the new row, run CustomerLedger.SettleAsync for that
 * customer, save again, then commit. Audit entries are written only after the commit succeeds, and
 * cash drawer movements are added inside the same transaction as the payment they mirror.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;

namespace JalneVik.Application.Services;

/// <summary>
/// The dependencies are held as fields, and each method uses only the ones it needs; the read
/// methods touch only the context factory.
/// </summary>
public class CustomerService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, IAuthService authService, ICashDrawerService cashDrawerService, IValidator<Customer> validator, IStringLocalizer localizer) : ICustomerService
{
    private readonly IStringLocalizer _localizer = localizer;
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory = contextFactory;
    private readonly IAuditService _auditService = auditService;
    private readonly IAuthService _authService = authService;
    private readonly ICashDrawerService _cashDrawerService = cashDrawerService;
    private readonly IValidator<Customer> _validator = validator;
    public async Task<IEnumerable<Customer>> GetAllAsync()
    {
        await using JalneVikDbContext context = await _contextFactory.CreateDbContextAsync();
        // AsNoTracking suits read-only lists; callers get detached entities, and inactive
        // (soft-deleted) customers never appear.
        return await context.Customers.AsNoTracking().Where(c => c.IsActive).OrderBy(c => c.Name).ToListAsync();
    }
    public async Task<IEnumerable<Customer>> GetAllWithStatsAsync()
    {
        await using JalneVikDbContext context = await _contextFactory.CreateDbContextAsync();
        // Loads each active customer together with its full Invoices collection, so callers can
        // compute per-customer figures in memory without further queries.
        List<Customer> source = await context.Customers.AsNoTracking().Include((Customer c) => c.Invoices).Where(c => c.IsActive)
            .OrderBy(c => c.Name)
            .ToListAsync();
        return source;
    }
    public async Task<IEnumerable<Customer>> SearchAsync(string query)
    {
        await using JalneVikDbContext context = await _contextFactory.CreateDbContextAsync();
        // A blank or whitespace query falls back to the full active list rather than matching
        // everything through LIKE.
        if (string.IsNullOrWhiteSpace(query))
        {
            return await GetAllAsync();
        }
        // The query text is inserted into a format pattern and matched with SQL LIKE against the
        // name, and against the phone only when a phone is stored, so customers with a null phone
        // can still match by name.
        return await context.Customers.AsNoTracking()
            .Where(c => c.IsActive && (EF.Functions.Like(c.Name, string.Format(oa.ud.dx(), query)) || (c.Phone != null && EF.Functions.Like(c.Phone, string.Format(oa.ud.dx(), query)))))
            .OrderBy(c => c.Name)
            .ToListAsync();
    }
    public async Task<(IEnumerable<Customer> customers, int totalCount)> GetPagedCustomersAsync(string? search, string? statusFilter, string? debtFilter, List<(string Col, bool Desc)>? sorts, int page, int pageSize)
    {
        await using JalneVikDbContext context = await _contextFactory.CreateDbContextAsync();
        IQueryable<Customer> query = context.Customers.Include((Customer c) => c.Invoices);
        // Any status value other than the two recognised ones, including null, falls through to
        // the active-only filter, so inactive customers appear only when explicitly requested.
        if (statusFilter == oa.ud.DJ())
        {
            query = query.Where(c => c.IsActive);
        }
        else if (statusFilter == oa.ud.hS())
        {
            query = query.Where(c => !c.IsActive);
        }
        else
        {
            query = query.Where(c => c.IsActive);
        }
        // An unrecognised or null debt filter adds no condition, unlike the status filter, which
        // always narrows.
        if (debtFilter == oa.ud.hs())
        {
            query = query.Where(c => c.TotalDebt > 0m);
        }
        else if (debtFilter == oa.ud.hT())
        {
            query = query.Where(c => c.TotalDebt == 0m);
        }
        if (!string.IsNullOrWhiteSpace(search))
        {
            string s = search.Trim();
            // The search is trimmed once and compared with Contains over name, phone and address;
            // the null checks keep optional columns from being tested when empty.
            query = query.Where(c => c.Name.Contains(s) || (c.Phone != null && c.Phone.Contains(s)) || (c.Address != null && c.Address.Contains(s)));
        }
        if (sorts != null && sorts.Count > 0)
        {
            // The first recognised sort key must start the ordering with OrderBy, and every later
            // key must use ThenBy, so this variable tracks whether an ordering has begun. For
            // example, sorts [(name, false), (debt, true)] give
            // OrderBy(Name).ThenByDescending(TotalDebt).
            IOrderedQueryable<Customer>? orderedQuery = null;
            foreach (var (column, descending) in sorts)
            {
                if (column == oa.ud.Di())
                {
                    if (orderedQuery == null)
                    {
                        IQueryable<Customer> source = query;
                        orderedQuery = (descending ? source.OrderByDescending((c) => c.Name) : source.OrderBy((c) => c.Name));
                    }
                    else
                    {
                        orderedQuery = (descending ? orderedQuery.ThenByDescending((c) => c.Name) : orderedQuery.ThenBy((c) => c.Name));
                    }
                }
                else if (column == oa.ud.ht())
                {
                    if (orderedQuery == null)
                    {
                        IQueryable<Customer> source2 = query;
                        orderedQuery = (descending ? source2.OrderByDescending((c) => c.TotalDebt) : source2.OrderBy((c) => c.TotalDebt));
                    }
                    else
                    {
                        orderedQuery = (descending ? orderedQuery.ThenByDescending((c) => c.TotalDebt) : orderedQuery.ThenBy((c) => c.TotalDebt));
                    }
                }
                else if (column == oa.ud.hU())
                {
                    if (orderedQuery == null)
                    {
                        IQueryable<Customer> source3 = query;
                        // Casting each Total to decimal? makes the sum null for a customer with no
                        // invoices, and the ?? 0m then ranks such customers as having zero
                        // purchases.
                        orderedQuery = (descending ? source3.OrderByDescending((c) => c.Invoices.Sum((Invoice i) => (decimal?)i.Total) ?? 0m) : source3.OrderBy((c) => c.Invoices.Sum((Invoice i) => (decimal?)i.Total) ?? 0m));
                    }
                    else
                    {
                        orderedQuery = (descending ? orderedQuery.ThenByDescending((c) => c.Invoices.Sum((Invoice i) => (decimal?)i.Total) ?? 0m) : orderedQuery.ThenBy((c) => c.Invoices.Sum((Invoice i) => (decimal?)i.Total) ?? 0m));
                    }
                }
                else if (column == oa.ud.CS())
                {
                    if (orderedQuery == null)
                    {
                        IQueryable<Customer> source4 = query;
                        orderedQuery = (descending ? source4.OrderByDescending((c) => c.CreatedAt) : source4.OrderBy((c) => c.CreatedAt));
                    }
                    else
                    {
                        orderedQuery = (descending ? orderedQuery.ThenByDescending((c) => c.CreatedAt) : orderedQuery.ThenBy((c) => c.CreatedAt));
                    }
                }
            }
            if (orderedQuery != null)
            {
                query = orderedQuery;
            }
        }
        else
        {
            query = query.OrderBy(c => c.Name);
        }
        // The count is taken before Skip and Take, so it reports all matching rows for the pager,
        // not just the current page.
        int totalCount = await query.CountAsync();
        // Pages are 1-based: page 3 with pageSize 20 skips 40 rows and returns rows 41 to 60.
        List<Customer> customers = await query.Skip((page - 1) * pageSize).Take(pageSize).ToListAsync();
        return (customers, totalCount);
    }
    public async Task<Customer?> GetByIdAsync(int id)
    {
        await using JalneVikDbContext context = await _contextFactory.CreateDbContextAsync();
        // Returns the customer whatever its active state, with invoices and debt payments loaded,
        // or null when the id does not exist.
        return await context.Customers.AsNoTracking().Include((Customer c) => c.Invoices).Include((Customer c) => c.DebtPayments)
            .FirstOrDefaultAsync(c => c.Id == id);
    }
    public async Task<Customer> CreateAsync(Customer customer)
    {
        ValidationResult validationResult = await _validator.ValidateAsync(customer);
        if (!validationResult.IsValid)
        {
            throw new ValidationException(validationResult.Errors);
        }
        // The current user is captured here because its Id is stamped on the opening debt
        // adjustment further down.
        User user = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get(oa.ud.hn()));
        // The extra check runs only when an opening debt is supplied; a customer created with zero
        // debt skips it.
        if (customer.TotalDebt != 0m)
        {
            global::A.a.A(_authService, _localizer, oa.ud.hO());
        }
        await using JalneVikDbContext context = await _contextFactory.CreateDbContextAsync();
        customer.Name = customer.Name?.Trim() ?? string.Empty;
        if (string.IsNullOrEmpty(customer.Name))
        {
            // A blank name is replaced by a generated one numbered from the highest existing Id
            // plus one. If the largest Id is 7, the first candidate uses 8, and while a customer
            // already has that name the number rises to 9, 10 and so on.
            int maxId = await context.Customers.MaxAsync((Customer c) => (int?)c.Id) ?? 0;
            int nextNumber = maxId + 1;
            customer.Name = string.Format(_localizer.Get(oa.ud.ho()), nextNumber);
            nextNumber++;
            while (await context.Customers.AnyAsync((Customer c) => c.Name == customer.Name))
            {
                customer.Name = string.Format(_localizer.Get(oa.ud.ho()), nextNumber);
                nextNumber++;
            }
        }
        // Name and phone uniqueness is enforced only among active customers, so a deactivated
        // customer's name or phone can be reused.
        if (await context.Customers.AnyAsync((Customer c) => c.Name == customer.Name && c.IsActive))
        {
            throw new Exception(_localizer.Get(oa.ud.hP()));
        }
        if (!string.IsNullOrEmpty(customer.Phone) && await context.Customers.AnyAsync((Customer c) => c.Phone == customer.Phone && c.IsActive))
        {
            throw new Exception(_localizer.Get(oa.ud.hp()));
        }
        customer.CreatedAt = DateTime.UtcNow;
        // Id is reset and the navigation collections are replaced so the incoming object is
        // inserted as a new row with no related records carried in from the caller.
        customer.Id = 0;
        customer.Invoices = new List<Invoice>();
        customer.DebtPayments = new List<DebtPayment>();
        customer.DebtAdjustments = new List<DebtAdjustment>();
        // The opening debt is rounded to cents away from zero (12.345 becomes 12.35) and set
        // aside, and TotalDebt starts at zero, so the debt enters the books only through the
        // adjustment below.
        decimal startingDebt = Math.Round(customer.TotalDebt, 2, MidpointRounding.AwayFromZero);
        customer.TotalDebt = 0m;
        await using Microsoft.EntityFrameworkCore.Storage.IDbContextTransaction transaction = await context.Database.BeginTransactionAsync();
        context.Customers.Add(customer);
        // The first save assigns customer.Id, which the debt adjustment needs as its foreign key.
        await context.SaveChangesAsync();
        if (startingDebt != 0m)
        {
            context.DebtAdjustments.Add(new DebtAdjustment
            {
                CustomerId = customer.Id,
                Amount = startingDebt,
                Kind = oa.ud.cR(),
                Reason = _localizer.Get(oa.ud.cs(), oa.ud.dM()),
                Date = DateTime.UtcNow,
                UserId = user.Id
            });
            await context.SaveChangesAsync();
            // The settlement runs against the saved adjustment inside the same transaction, so the
            // customer and its opening debt commit together or not at all.
            await CustomerLedger.SettleAsync(context, customer.Id);
            await context.SaveChangesAsync();
        }
        await transaction.CommitAsync();
        // Diffing against a blank Customer records every populated field as a new value for the
        // audit entry.
        string newValues = AuditHelper.GetChanges(new Customer(), customer).Item2;
        await _auditService.LogAsync(AuditActionType.CustomerCreated, oa.ud.hQ(), customer.Id.ToString(), _localizer.Get(oa.ud.hq(), oa.ud.dM()), null, newValues);
        return customer;
    }
    public async Task<Customer> UpdateAsync(Customer customer)
    {
        ValidationResult validationResult = await _validator.ValidateAsync(customer);
        if (!validationResult.IsValid)
        {
            throw new ValidationException(validationResult.Errors);
        }
        if (_authService.CurrentUser == null)
        {
            throw new UnauthorizedAccessException(_localizer.Get(oa.ud.hX()));
        }
        await using JalneVikDbContext context = await _contextFactory.CreateDbContextAsync();
        customer.Name = customer.Name?.Trim() ?? string.Empty;
        // An empty name on update keeps the stored name rather than raising a validation error or
        // generating a new one.
        if (string.IsNullOrEmpty(customer.Name))
        {
            customer.Name = await context.Customers.Where((Customer c) => c.Id == customer.Id).Select((Customer c) => c.Name).FirstOrDefaultAsync() ?? string.Empty;
        }
        if (await context.Customers.AnyAsync((Customer c) => c.Id != customer.Id && c.Name == customer.Name && c.IsActive))
        {
            throw new Exception(_localizer.Get(oa.ud.hx()));
        }
        if (!string.IsNullOrEmpty(customer.Phone) && await context.Customers.AnyAsync((Customer c) => c.Id != customer.Id && c.Phone == customer.Phone && c.IsActive))
        {
            throw new Exception(_localizer.Get(oa.ud.hp()));
        }
        Customer oldCustomer = await context.Customers.FirstOrDefaultAsync((Customer c) => c.Id == customer.Id) ?? throw new Exception(oa.ud.hW());
        // TotalDebt is always taken from the stored row, so an update can never change a
        // customer's debt; debt moves only through payments, adjustments and settlement.
        customer.TotalDebt = oldCustomer.TotalDebt;
        // The debt check fires only on the transition from active to inactive; a customer who is
        // already inactive can be edited freely.
        if (oldCustomer.IsActive && !customer.IsActive)
        {
            EnsureNoOutstandingDebt(oldCustomer.Name, oldCustomer.TotalDebt);
        }
        // The audit diff is taken before SetValues, while oldCustomer still holds the stored
        // values.
        var (oldValues, newValues) = AuditHelper.GetChanges(oldCustomer, customer);
        customer.UpdatedAt = DateTime.UtcNow;
        // SetValues copies every scalar property of the incoming object onto the tracked entity,
        // so fields the caller leaves unset overwrite stored data.
        context.Entry(oldCustomer).CurrentValues.SetValues(customer);
        await context.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.CustomerUpdated, oa.ud.hQ(), customer.Id.ToString(), string.Format(_localizer.Get(oa.ud.hY(), oa.ud.dM()), customer.Name), oldValues, newValues);
        return customer;
    }
    private void EnsureNoOutstandingDebt(string customerName, decimal debt)
    {
        // Any non-zero balance blocks deactivation, so a negative balance (credit owed to the
        // customer) blocks it as well.
        if (debt != 0m)
        {
            throw new BusinessRuleException(string.Format(_localizer.Get(oa.ud.dk()), customerName, debt.ToString(oa.ud.bj())));
        }
    }
    public async Task DeleteAsync(int id)
    {
        if (_authService.CurrentUser == null)
        {
            throw new UnauthorizedAccessException(_localizer.Get(oa.ud.hR()));
        }
        await using JalneVikDbContext context = await _contextFactory.CreateDbContextAsync();
        // An id that does not exist returns without error or audit entry; an existing customer is
        // only marked inactive, never removed.
        if (await context.Customers.FindAsync(id) is { } customer)
        {
            EnsureNoOutstandingDebt(customer.Name, customer.TotalDebt);
            customer.IsActive = false;
            customer.UpdatedAt = DateTime.UtcNow;
            await context.SaveChangesAsync();
            // Name, phone and debt are serialized after the save, so they show the state the
            // customer had at deactivation.
            string oldValues = JsonSerializer.Serialize(new { customer.Name, customer.Phone, customer.TotalDebt });
            await _auditService.LogAsync(AuditActionType.CustomerDeleted, oa.ud.hQ(), customer.Id.ToString(), _localizer.Get(oa.ud.hr(), oa.ud.dM()), oldValues);
        }
    }
    public async Task<decimal> GetTotalPurchasesAsync(int customerId)
    {
        await using JalneVikDbContext context = await _contextFactory.CreateDbContextAsync();
        // Counts only invoices with Status 0 that are not deleted, and nets out returns. An
        // invoice of 100 with 30 returned adds 70.
        return await context.Invoices.AsNoTracking().Where((Invoice i) => i.CustomerId == customerId && i.Status == 0 && !i.IsDeleted)
            .SumAsync((Invoice i) => i.Total - i.ReturnedAmount);
    }
    public async Task RecordPaymentAsync(int customerId, decimal amount, string? notes = null, int userId = 1)
    {
        // Rounding happens before the positivity check, so an amount of 0.004 becomes 0.00 and is
        // rejected.
        amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
        if (amount <= 0m)
        {
            throw new ArgumentException(oa.ud.hu());
        }
        User user = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get(oa.ud.hV()));
        global::A.a.A(_authService, _localizer, oa.ud.hv());
        await using JalneVikDbContext context = await _contextFactory.CreateDbContextAsync();
        // The drawer session is looked up through the cash drawer service before the transaction
        // opens; when it is null, the payment is still recorded but no drawer movement is created.
        CashDrawerSession? cashDrawerSession = await _cashDrawerService.GetCurrentSessionAsync(user.Id);
        await using Microsoft.EntityFrameworkCore.Storage.IDbContextTransaction transaction = await context.Database.BeginTransactionAsync();
        bool committed = false;
        try
        {
            // The customer is loaded inside the transaction so that the amount check and the
            // settlement work on the same tracked row.
            Customer customer = await context.Customers.FindAsync(customerId) ?? throw new ArgumentException(oa.ud.hW());
            global::A.A.bll(amount, customer.TotalDebt, _localizer);
            DebtPayment payment = new DebtPayment
            {
                CustomerId = customerId,
                Amount = amount,
                PaymentDate = DateTime.UtcNow,
                UserId = user.Id,
                Notes = notes
            };
            context.DebtPayments.Add(payment);
            // This save assigns payment.Id before settlement, and that Id is later linked from the
            // drawer transaction.
            await context.SaveChangesAsync();
            await CustomerLedger.SettleAsync(context, customerId);
            await context.SaveChangesAsync();
            if (cashDrawerSession != null)
            {
                CashDrawerTransaction entity = new CashDrawerTransaction
                {
                    CashDrawerSessionId = cashDrawerSession.Id,
                    Amount = amount,
                    Type = CashDrawerTransactionType.DebtCollection,
                    Reason = string.Format(_localizer.Get(oa.ud.hw(), oa.ud.dM()), customer.Name),
                    Date = DateTime.UtcNow,
                    UserId = user.Id.ToString(),
                    UserName = user.FullName,
                    DebtPaymentId = payment.Id
                };
                context.CashDrawerTransactions.Add(entity);
                await context.SaveChangesAsync();
            }
            await transaction.CommitAsync();
            // Setting committed right after CommitAsync means a failure in audit logging is
            // rethrown without attempting a rollback of an already committed transaction.
            committed = true;
            // RemainingDebt is read from the tracked customer after settlement and the final save.
            string newValues = JsonSerializer.Serialize(new { CustomerName = customer.Name, Amount = amount, RemainingDebt = customer.TotalDebt, Notes = notes, Date = DateTime.UtcNow });
            await _auditService.LogExplicitAsync(user.Id, oa.ud.FE(), AuditActionType.DebtCollected, oa.ud.hQ(), customer.Id.ToString(), string.Format(_localizer.Get(oa.ud.hw(), oa.ud.dM()), customer.Name), null, newValues, null);
        }
        catch
        {
            if (!committed)
            {
                await transaction.RollbackAsync();
            }
            throw;
        }
    }
    public async Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = default(int?))
    {
        User user = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get(oa.ud.hy()));
        await using JalneVikDbContext context = await _contextFactory.CreateDbContextAsync();
        CashDrawerSession? session = await _cashDrawerService.GetCurrentSessionAsync(user.Id);
        await using Microsoft.EntityFrameworkCore.Storage.IDbContextTransaction transaction = await context.Database.BeginTransactionAsync();
        bool committed = false;
        try
        {
            // An unknown payment id and an already voided payment are both rejected before
            // anything is written, so voiding twice cannot reverse the same cash twice.
            DebtPayment payment = await context.DebtPayments.FindAsync(paymentId) ?? throw new ArgumentException(oa.ud.hZ());
            if (payment.IsVoided)
            {
                throw new InvalidOperationException(oa.ud.hz());
            }
            Customer? customer = await context.Customers.FindAsync(payment.CustomerId);
            // A reversal with the negated amount is added only when the voiding user has a current
            // drawer session and DrawerCash.CameIn reports that the payment brought cash in. For a
            // 50 payment, the reversal is -50.
            if (session != null && DrawerCash.CameIn(payment))
            {
                CashDrawerTransaction reversal = new CashDrawerTransaction
                {
                    CashDrawerSessionId = session.Id,
                    Amount = -payment.Amount,
                    Type = CashDrawerTransactionType.DebtCollectionVoid
                };
                // A payment whose customer row is missing still gets a reason, using a localized
                // fallback name.
                reversal.Reason = string.Format(_localizer.Get(oa.ud.IA(), oa.ud.dM()), customer?.Name ?? _localizer.Get(oa.ud.gl(), oa.ud.dM())) + oa.ud.Ia() + reason;
                reversal.Date = DateTime.UtcNow;
                reversal.UserId = user.Id.ToString();
                reversal.UserName = user.FullName;
                reversal.DebtPaymentId = payment.Id;
                context.CashDrawerTransactions.Add(reversal);
            }
            payment.IsVoided = true;
            string voidedAt = DateTime.UtcNow.ToString(oa.ud.IB());
            string voidNote = $"{oa.ud.Ib()}{user.FullName}{oa.ud.IC()}{voidedAt}{oa.ud.EY()}{reason}{oa.ud.Ic()}";
            // The void note is appended after any existing notes, joined by a separator, so
            // earlier notes are kept.
            if (string.IsNullOrEmpty(payment.Notes))
            {
                payment.Notes = voidNote;
            }
            else
            {
                payment.Notes = payment.Notes + oa.ud.Do() + voidNote;
            }
            // The voided flag must be saved before SettleAsync runs, so the settlement sees the
            // payment as voided when it recomputes the customer's position.
            await context.SaveChangesAsync();
            await CustomerLedger.SettleAsync(context, payment.CustomerId);
            await context.SaveChangesAsync();
            await transaction.CommitAsync();
            committed = true;
            string newValues = JsonSerializer.Serialize(new { Reason = reason, Amount = payment.Amount, VoidedAt = DateTime.UtcNow });
            await _auditService.LogExplicitAsync(user.Id, oa.ud.FE(), AuditActionType.DebtPaymentVoided, oa.ud.Gh(), paymentId.ToString(), string.Format(_localizer.Get(oa.ud.IA(), oa.ud.dM()), customer?.Name ?? _localizer.Get(oa.ud.gl(), oa.ud.dM())), null, newValues, null);
        }
        catch
        {
            // As in RecordPaymentAsync, rollback is attempted only if the commit has not happened,
            // and the original exception is always rethrown.
            if (!committed)
            {
                await transaction.RollbackAsync();
            }
            throw;
        }
    }
}
