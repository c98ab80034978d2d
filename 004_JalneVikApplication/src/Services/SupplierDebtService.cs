/*
 * Records, cancels and reports what a shop owes each supplier, and every write uses its own
 * database context and transaction. Payment, manual adjustment, void and recalculation calls each
 * save their row first, then call SupplierLedger.SettleAsync for the supplier, then save again, so
 * settlement sees the new or voided row before commit. Cash payouts and their reversals add a
 * linked CashDrawerTransaction in the same transaction. Audit entries are written only after
 * commit. The two read methods merge purchase orders, payments and adjustments into
 * DebtHistoryItemDto rows, sharing ToAdjustmentItem and LoadSettlementNotesAsync for the lines
 * they have in common.
 */
using JalneVik.Application.Helpers;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;

namespace JalneVik.Application.Services
{
    public partial class SupplierDebtService : ISupplierDebtService
    {
        private readonly IStringLocalizer _localizer;
        /// <summary>
        /// Each public method creates its own context from this factory and disposes it at the end,
        /// so no tracked entities are shared between calls.
        /// </summary>
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;
        private readonly IAuthService _authService;
        private readonly ICashDrawerService _cashDrawerService;

        public SupplierDebtService(
            IDbContextFactory<JalneVikDbContext> contextFactory,
            IAuditService auditService,
            IAuthService authService,
            ICashDrawerService cashDrawerService,
            IStringLocalizer localizer)
        {
            _localizer = localizer;
            _contextFactory = contextFactory;
            _auditService = auditService;
            _authService = authService;
            _cashDrawerService = cashDrawerService;
        }

        public async Task<SupplierPayment> RecordPaymentAsync(int supplierId, decimal amount, string notes,
            int userId, PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true,
            IReadOnlyList<int>? orderIds = null)
        {
            // Rounding comes before the sign check, so a tiny amount such as 0.004 rounds to 0 and
            // is rejected, while 10.005 is stored as 10.01.
            amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
            if (amount <= 0) throw UserErrors.WithText<ArgumentException>(new ArgumentException("Amount must be positive"), "Amount must be positive");
            // A signed-in user is required, and the payment, drawer row and audit entry all carry
            // this actor's Id.
            var actor = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get(nameof(JalneVik.Core.Resources.Strings.AuthRequired)));

            using var context = await _contextFactory.CreateDbContextAsync();

            // Block a drawer cash payout with no open session, before anything is written.
            CashDrawerSession? drawerSession = null;
            // A drawer session is looked up only for a cash payment that should affect the drawer.
            // For any other method, or when affectsCashDrawer is false, drawerSession stays null
            // and no drawer row is added later.
            if (affectsCashDrawer && paymentMethod == PaymentMethod.Cash)
                drawerSession = await _cashDrawerService.GetCurrentSessionAsync(actor.Id);
            if (affectsCashDrawer && paymentMethod == PaymentMethod.Cash && drawerSession == null)
                throw new InvalidOperationException(_localizer.Get(nameof(JalneVik.Core.Resources.Strings.NoOpenCashDrawerForPayout)));

            // Everything from here to commit is one transaction, so the payment, its order
            // choices, the settlement and the drawer row are kept or discarded together.
            using var transaction = await context.Database.BeginTransactionAsync();
            var committed = false;
            try
            {
                // Looked up inside the transaction, so an unknown supplierId throws before any row
                // is added. The name is reused for the drawer reason and the audit entry.
                var supplier = await context.Suppliers.FindAsync(supplierId)
                    ?? throw UserErrors.WithText<Exception>(new Exception(nameof(JalneVik.Core.Resources.Strings.SupplierNotFound)), nameof(JalneVik.Core.Resources.Strings.SupplierNotFound));

                var payment = new SupplierPayment
                {
                    SupplierId = supplierId,
                    Amount = amount,
                    PaymentMethod = paymentMethod,
                    AffectsCashDrawer = affectsCashDrawer,
                    PaymentDate = DateTime.UtcNow,
                    UserId = actor.Id,
                    Notes = notes
                };
                context.SupplierPayments.Add(payment);
                await context.SaveChangesAsync(); // assign the payment its id

                // Only a non-empty list of order ids ties the payment to specific orders. Null or
                // an empty list skips this call, and only SettleAsync runs for the supplier.
                if (orderIds != null && orderIds.Count > 0)
                    await SupplierLedger.ChooseAsync(context, payment, orderIds);

                // Settlement runs for the whole supplier after the payment is saved, so it works
                // from the stored payment, including any order choice made above.
                await SupplierLedger.SettleAsync(context, supplierId);
                await context.SaveChangesAsync();

                if (drawerSession != null)
                {
                    // The drawer row is negative because cash leaves the drawer: a 150.00 payment
                    // is written as -150.00, linked back to the payment through SupplierPaymentId.
                    context.CashDrawerTransactions.Add(new CashDrawerTransaction
                    {
                        CashDrawerSessionId = drawerSession.Id,
                        Amount = -amount,
                        Type = CashDrawerTransactionType.PurchasePayment,
                        Reason = string.Format(_localizer.Get(nameof(JalneVik.Core.Resources.Strings.SupplierPaymentWithSupplierReason), nameof(JalneVik.Core.Resources.Strings.Non)), supplier.Name),
                        Date = DateTime.UtcNow,
                        UserId = actor.Id.ToString(),
                        UserName = actor.FullName,
                        SupplierPaymentId = payment.Id
                    });
                    await context.SaveChangesAsync();
                }

                await transaction.CommitAsync();
                committed = true;

                // NewBalance is read from the supplier entity tracked by this context, so it
                // includes any change settlement made to that entity through the same context.
                var auditLog = JsonSerializer.Serialize(new {
                    Supplier = supplier.Name, Amount = amount, NewBalance = supplier.TotalDebt,
                    Notes = notes, Date = DateTime.UtcNow
                });

                // The audit entry is written only after a successful commit, so a payment that
                // failed before commit is never logged.
                await _auditService.LogExplicitAsync(actor.Id, "SYSTEM", AuditActionType.SupplierPayment, "SUPPLIER", supplierId.ToString(), _localizer.Get(nameof(JalneVik.Core.Resources.Strings.SupplierPaymentRecorded), nameof(JalneVik.Core.Resources.Strings.Non)), null, auditLog);

                return payment;
            }
            catch (Exception ex)
            {
                // Any failure before commit, including a missing supplier or a settlement error,
                // undoes every write made in this transaction before the exception is rethrown.
                if (!committed) await transaction.RollbackAsync();
                throw;
            }
        }

        /// <summary>
        /// Adds a signed debt adjustment, and only an amount that is zero after rounding is
        /// rejected. ToAdjustmentItem later shows a positive amount as open debt and a negative one
        /// as already settled.
        /// </summary>
        public async Task AddManualDebtAsync(int supplierId, decimal amount, string reason, int userId)
        {
            var actor = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get(nameof(JalneVik.Core.Resources.Strings.AuthRequired)));

            // Rounded to 2 places away from zero, so 0.004 becomes 0 and fails the check, while
            // -0.005 becomes -0.01 and is accepted.
            amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
            if (amount == 0) throw new InvalidOperationException(_localizer.Get(nameof(JalneVik.Core.Resources.Strings.ManualDebtAmountCantBeZero)));

            using var context = await _contextFactory.CreateDbContextAsync();
            // There is no catch here: if a step throws, the uncommitted transaction is disposed
            // when the method exits, and its writes are rolled back.
            using var transaction = await context.Database.BeginTransactionAsync();

            var supplier = await context.Suppliers.FindAsync(supplierId)
                ?? throw UserErrors.WithText<Exception>(new Exception(nameof(JalneVik.Core.Resources.Strings.SupplierNotFound)), nameof(JalneVik.Core.Resources.Strings.SupplierNotFound));

            // The adjustment stores the userId argument, while the audit entry below uses the
            // signed-in actor's Id.
            var adjustment = new SupplierDebtAdjustment
            {
                SupplierId = supplierId,
                Amount = amount,
                Reason = reason,
                Date = DateTime.UtcNow,
                UserId = userId
            };
            context.SupplierDebtAdjustments.Add(adjustment);
            // Saved before settlement so that SettleAsync can read the new adjustment from the
            // database.
            await context.SaveChangesAsync();
            await SupplierLedger.SettleAsync(context, supplierId);
            await context.SaveChangesAsync();
            await transaction.CommitAsync();

            var debtChangeLog = JsonSerializer.Serialize(new {
                Supplier = supplier.Name, Amount = amount,
                Reason = reason, NewBalance = supplier.TotalDebt, Date = DateTime.UtcNow
            });

            await _auditService.LogExplicitAsync(
                actor.Id,
                "SYSTEM",
                AuditActionType.ManualDebtAdjusted,
                "SUPPLIER",
                supplierId.ToString(),
                _localizer.Get(nameof(JalneVik.Core.Resources.Strings.ManualDebtAdjustment), nameof(JalneVik.Core.Resources.Strings.Non)),
                null, debtChangeLog);
        }

        public async Task VoidManualDebtAsync(int adjustmentId, string voidReason, int userId)
        {
            var actor = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get(nameof(JalneVik.Core.Resources.Strings.AuthRequired)));

            using var context = await _contextFactory.CreateDbContextAsync();
            using var transaction = await context.Database.BeginTransactionAsync();

            var adjustment = await context.SupplierDebtAdjustments.FirstOrDefaultAsync(a => a.Id == adjustmentId)
                ?? throw UserErrors.WithText<Exception>(new Exception(nameof(JalneVik.Core.Resources.Strings.ManualDebtAdjustmentNotFound)), nameof(JalneVik.Core.Resources.Strings.ManualDebtAdjustmentNotFound));
            // A second void of the same adjustment throws before anything is saved, and the
            // uncommitted transaction is discarded.
            if (adjustment.IsVoided) throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(nameof(JalneVik.Core.Resources.Strings.ManualDebtAlreadyVoided)), nameof(JalneVik.Core.Resources.Strings.ManualDebtAlreadyVoided));

            var supplier = await context.Suppliers.FindAsync(adjustment.SupplierId)
                ?? throw UserErrors.WithText<Exception>(new Exception(nameof(JalneVik.Core.Resources.Strings.SupplierNotFound)), nameof(JalneVik.Core.Resources.Strings.SupplierNotFound));

            // The row is flagged rather than deleted, and the cancellation text is appended to its
            // Reason. It therefore stays in the debt history, marked voided, but drops out of
            // GetManualDebtsAsync and the statement ledger.
            adjustment.IsVoided = true;
            adjustment.Reason += _localizer.Get(nameof(JalneVik.Core.Resources.Strings.CancellationSeparator)) + string.Format(_localizer.Get(nameof(JalneVik.Core.Resources.Strings.CancellationDetail), nameof(JalneVik.Core.Resources.Strings.Non)), voidReason) + _localizer.Get(nameof(JalneVik.Core.Resources.Strings.CancellationClosing));

            await context.SaveChangesAsync();
            await SupplierLedger.SettleAsync(context, supplier.Id);
            await context.SaveChangesAsync();
            await transaction.CommitAsync();

            // Amount is the adjustment's original amount, which voiding leaves unchanged. It is
            // logged next to the balance as it stands after settlement.
            var derangeLog = JsonSerializer.Serialize(new {
                Supplier = supplier.Name, Amount = adjustment.Amount,
                VoidReason = voidReason, NewBalance = supplier.TotalDebt, Date = DateTime.UtcNow
            });

            await _auditService.LogExplicitAsync(
                actor.Id,
                "SYSTEM",
                AuditActionType.SupplierPaymentVoided,
                JalneVik.Core.Resources.Strings.ManualDebtAdjustedEntity,
                adjustmentId.ToString(),
                _localizer.Get(nameof(JalneVik.Core.Resources.Strings.ManualDebtAdjustmentVoid), nameof(JalneVik.Core.Resources.Strings.Non)),
                null, derangeLog);
        }

        /// <summary>
        /// Returns only active adjustments, oldest first, read without tracking so the returned
        /// entities are detached from the disposed context.
        /// </summary>
        public async Task<IEnumerable<SupplierDebtAdjustment>> GetManualDebtsAsync(int supplierId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.SupplierDebtAdjustments.AsNoTracking()
                .Where(a => a.SupplierId == supplierId && !a.IsVoided)
                .OrderBy(a => a.Date)
                .ToListAsync();
        }

        public async Task<IEnumerable<DebtHistoryItemDto>> GetDebtHistoryAsync(int supplierId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            // Purchases (voided in voided / returned status; for received orders the remaining
            // amount = Total - PaidAmount) and payments.
            var purchaseRows = await context.PurchaseOrders.AsNoTracking()
                .Where(o => o.SupplierId == supplierId)
                .Select(o => new { o.Id, o.OrderDate, o.OrderNumber, o.Total, o.PaidAmount, o.Notes, o.Status, o.PaymentMethod })
                .ToListAsync();

            // Orders are loaded as plain columns and mapped in memory, where the localizer and
            // LedgerText run. Every status is listed, but paid figures are filled only for
            // Received orders. Total 500 with PaidAmount 200 gives PaidAmount 200, RemainingAmount
            // 300 and IsPaid false. The same order not yet received shows 0 and 0 with no
            // settlement status, and an overpaid one shows remaining 0.
            var purchases = purchaseRows
                .Select(o =>
                {
                    var isProcessed = o.Status == PurchaseOrderStatus.Received;
                    return new DebtHistoryItemDto
                    {
                        Id = o.Id,
                        Date = o.OrderDate,
                        Type = _localizer.Get(nameof(JalneVik.Core.Resources.Strings.PurchaseInvoiceType)),
                        Reference = o.OrderNumber,
                        Amount = o.Total,
                        Notes = o.Notes,
                        InvoiceId = o.Id,
                        IsVoided = o.Status == PurchaseOrderStatus.Voided || o.Status == PurchaseOrderStatus.Returned,
                        PaymentMethod = o.PaymentMethod,
                        IsPaid = isProcessed && o.PaidAmount >= o.Total,
                        PaidAmount = isProcessed ? o.PaidAmount : 0,
                        RemainingAmount = isProcessed ? Math.Max(0, o.Total - o.PaidAmount) : 0,
                        SettlementStatus = isProcessed ? LedgerText.Status(o.Total, o.PaidAmount) : null
                    };
                })
                .ToList();

            // Maps a payment id to what that payment settled. A payment with no entry gets the
            // default value through GetValueOrDefault.
            var settledByPayment = await LoadSettlementNotesAsync(context, supplierId);

            var payRows = await context.SupplierPayments.AsNoTracking()
                .Where(p => p.SupplierId == supplierId)
                .ToListAsync();

            // Computed once for all loaded payments. MovedDrawerCash is true only for payment ids
            // this set contains.
            var drawerCashLeft = await DrawerCash.LeftAsync(context, payRows);

            // Payments carry negative amounts against the positive purchase totals, and voided
            // ones stay in the list with IsVoided set.
            var paymentsHistory = payRows.Select(p => new DebtHistoryItemDto
            {
                Id = p.Id,
                Date = p.PaymentDate,
                Type = _localizer.Get(nameof(JalneVik.Core.Resources.Strings.Payment)),
                Reference = _localizer.Get(nameof(JalneVik.Core.Resources.Strings.PaymentReceipt)),
                Amount = -p.Amount,
                Notes = p.Notes,
                InvoiceId = null,
                IsPaid = true,
                IsVoided = p.IsVoided,
                PaymentMethod = p.PaymentMethod,
                Settles = settledByPayment.GetValueOrDefault(p.Id),
                MovedDrawerCash = drawerCashLeft.Contains(p.Id),
            }).ToList();

            // Manual debt adjustments also appear in the ledger.
            var annuleremanualeTevenimente =
                (from x in await context.SupplierDebtAdjustments.AsNoTracking()
                        .Where(a => a.SupplierId == supplierId)
                        .ToListAsync()
                 select ToAdjustmentItem(x)).ToList();

            // The three sources are merged and sorted newest first; the statement ledger below
            // sorts oldest first.
            return purchases.Concat(paymentsHistory).Concat(annuleremanualeTevenimente)
                .OrderByDescending(x => x.Date)
                .ToList();
        }

        /// <summary>
        /// Kind picks the line type: ReturnCredit and CreditNote get their own labels, and every
        /// other kind shows as a manual adjustment. A positive amount is open debt, so Amount 100
        /// with PaidAmount 40 gives remaining 60 and IsPaid false. An amount of 0 or below counts
        /// as paid with nothing remaining, and a voided line shows no remaining amount or
        /// settlement status.
        /// </summary>
        private DebtHistoryItemDto ToAdjustmentItem(SupplierDebtAdjustment x)
        {
            return new DebtHistoryItemDto
            {
                Id = x.Id,
                Date = x.Date,
                Type = x.Kind == LedgerKind.ReturnCredit
                    ? _localizer.Get(nameof(JalneVik.Core.Resources.Strings.ProductReturn))
                    : x.Kind == LedgerKind.CreditNote
                        ? _localizer.Get(nameof(JalneVik.Core.Resources.Strings.CreditNote))
                        : _localizer.Get(nameof(JalneVik.Core.Resources.Strings.ManualDebtAdjustment)),
                Reference = LedgerText.LineText(x.Kind, x.Reason, k => _localizer.Get(k)),
                Amount = x.Amount,
                Notes = LedgerText.LineText(x.Kind, x.Reason, k => _localizer.Get(k)),
                InvoiceId = null,
                IsPaid = x.Amount <= 0 || x.PaidAmount >= x.Amount,
                IsVoided = x.IsVoided,
                PaidAmount = x.Amount > 0 ? x.PaidAmount : 0,
                RemainingAmount = x.Amount > 0 && !x.IsVoided ? Math.Max(0, x.Amount - x.PaidAmount) : 0,
                SettlementStatus = x.Amount > 0 && !x.IsVoided ? LedgerText.Status(x.Amount, x.PaidAmount) : null
            };
        }

        public async Task<List<DebtHistoryItemDto>> GetDebtStatementLedgerAsync(int supplierId)
        {
            using var ctx = await _contextFactory.CreateDbContextAsync();

            // Only orders picked by SupplierLedger.OnAccount enter the statement. Unlike the
            // history, voided payments and adjustments are left out below.
            var cashOrders = (
                await Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions.ToListAsync(
                    SupplierLedger.OnAccount(Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions.AsNoTracking(ctx.PurchaseOrders), supplierId)
                )
            );

            var expense = await SupplierLedger.CashExpensesAsync(ctx, SupplierLedger.OnAccount(ctx.PurchaseOrders, supplierId));

            // Cash already expensed on an order is taken off both its total and its paid amount.
            var purchasesWithSettlement = cashOrders.Select(o =>
            {
                var expensed = expense.GetValueOrDefault(o.Id);
                // With Total 500, PaidAmount 300 and 200 expensed, the line shows total 300, paid
                // 100 and remaining 200. Math.Max keeps both figures at zero or above when more
                // was expensed than recorded.
                var total = Math.Max(0, o.Total - expensed);
                var paid = Math.Max(0, o.PaidAmount - expensed);
                // The line is dated by ReceivedDate when it is set and by OrderDate otherwise, and
                // that date decides its place in the sorted statement.
                return new DebtHistoryItemDto
                {
                    Id = o.Id,
                    Date = o.ReceivedDate ?? o.OrderDate,
                    Type = _localizer.Get(nameof(JalneVik.Core.Resources.Strings.PurchaseInvoiceType)),
                    Reference = o.OrderNumber,
                    Amount = total,
                    Notes = o.Notes,
                    InvoiceId = o.Id,
                    PaymentMethod = o.PaymentMethod,
                    PaidAmount = paid,
                    RemainingAmount = Math.Max(0, total - paid),
                    SettlementStatus = LedgerText.Status(total, paid),
                    IsPaid = total - paid <= 0
                };
            }).ToList();

            var settledByPayment = await LoadSettlementNotesAsync(ctx, supplierId);

            // Local mapper for the payment query below; it captures settledByPayment from this
            // call. Unlike the history, it sets no drawer or voided flags.
            DebtHistoryItemDto MapPayment(SupplierPayment p)
            {
                return new DebtHistoryItemDto
                {
                    Id = p.Id,
                    Date = p.PaymentDate,
                    Type = _localizer.Get(nameof(JalneVik.Core.Resources.Strings.Payment)),
                    Reference = _localizer.Get(nameof(JalneVik.Core.Resources.Strings.PaymentReceipt)),
                    Amount = -p.Amount,
                    Notes = p.Notes,
                    PaymentMethod = p.PaymentMethod,
                    Settles = settledByPayment.GetValueOrDefault(p.Id),
                };
            }

            // Payments are loaded into a list first and then mapped in memory through MapPayment.
            var pay =
                from SupplierPayment p in await Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions.ToListAsync(
                    ctx.SupplierPayments.AsNoTracking()
                    .Where(p => p.SupplierId == supplierId && !p.IsVoided)
                // Also the non-cash supplier payment: the supplier is owed less even
                // though no cash leaves the drawer.
                )
                select MapPayment(p);

            // Manual debt adjustments also appear here.
            var annuleremanualeTevenimente =
                from SupplierDebtAdjustment p in await Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions.ToListAsync(
                    ctx.SupplierDebtAdjustments.AsNoTracking()
                        .Where(a => a.SupplierId == supplierId && !a.IsVoided)
                )
                select ToAdjustmentItem(p);

            // Sorted oldest first so the statement reads in date order, with payment lines
            // negative against the purchase lines.
            return purchasesWithSettlement.Concat(pay).Concat(annuleremanualeTevenimente).OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// Settles the supplier again in its own transaction without adding any row, and writes no
        /// audit entry.
        /// </summary>
        public async Task RecalculateDebtAsync(int supplierId)
        {
            using var ctx = await _contextFactory.CreateDbContextAsync();
            using var transaction = await ctx.Database.BeginTransactionAsync();
            await SupplierLedger.SettleAsync(ctx, supplierId);
            await ctx.SaveChangesAsync();
            await transaction.CommitAsync();
        }

        public async Task<decimal> GetCurrentBalanceAsync(int supplierId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // A supplierId with no supplier row returns 0, the default for decimal, which is the
            // same result as a supplier that owes nothing.
            return (await context.Suppliers.AsNoTracking()
                .Where(s => s.Id == supplierId)
                .Select(s => s.TotalDebt)
                .FirstOrDefaultAsync());
        }

        public async Task VoidPaymentAsync(int paymentId, int userId, string reason, int? currentSessionId = null)
        {
            var actor = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get(nameof(JalneVik.Core.Resources.Strings.AuthRequired)));

            using var context = await _contextFactory.CreateDbContextAsync();
            // The session belongs to the signed-in actor and is looked up before the transaction
            // starts.
            var drawerSession = await _cashDrawerService.GetCurrentSessionAsync(actor.Id);
            using var transaction = await context.Database.BeginTransactionAsync();
            var committed = false;
            try
            {
                // A missing payment, or one already voided, throws inside the try, so the catch
                // rolls back and nothing changes.
                var payment = await context.SupplierPayments.FindAsync(paymentId) ?? throw UserErrors.WithText<ArgumentException>(new ArgumentException(nameof(JalneVik.Core.Resources.Strings.PaymentNotFound)), nameof(JalneVik.Core.Resources.Strings.PaymentNotFound));
                if (payment.IsVoided) throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException(nameof(JalneVik.Core.Resources.Strings.PaymentAlreadyVoided)), nameof(JalneVik.Core.Resources.Strings.PaymentAlreadyVoided));

                // The cash goes back into the drawer only when a session is open and the
                // payment's cash still counts as having left the drawer.
                var remaining = drawerSession != null && (await DrawerCash.LeftAsync(context, new[] { payment })).Contains(payment.Id);

                // The reversal is positive: voiding a 150.00 payment whose cash left the drawer
                // adds 150.00 to the actor's current session. That session need not be the one the
                // cash originally left.
                if (remaining)
                {
                    context.CashDrawerTransactions.Add(new CashDrawerTransaction
                    {
                        CashDrawerSessionId = drawerSession!.Id,
                        Amount = payment.Amount,
                        Type = CashDrawerTransactionType.OrderPaymentVoided,
                        Reason = string.Format(_localizer.Get(nameof(JalneVik.Core.Resources.Strings.SupplierPaymentVoidRev), nameof(JalneVik.Core.Resources.Strings.Non)), payment.Id, reason),
                        Date = DateTime.UtcNow,
                        UserId = actor.Id.ToString(),
                        UserName = actor.FullName,
                        SupplierPaymentId = payment.Id
                    });
                }

                // The payment is flagged rather than deleted. The cancellation note, with the
                // actor's name, the time and the reason, replaces empty Notes or is appended after
                // the separator.
                payment.IsVoided = true;
                // The time is taken in UTC and formatted with the localized timestamp pattern.
                var anulareDate = DateTime.UtcNow.ToString(_localizer.Get(nameof(JalneVik.Core.Resources.Strings.TimestampFormat)));
                var noteAnulare = string.Format(_localizer.Get(nameof(JalneVik.Core.Resources.Strings.SupplierPaymentCancellationNote)), actor.FullName, anulareDate, reason);
                if (string.IsNullOrEmpty(payment.Notes)) payment.Notes = noteAnulare;
                else payment.Notes += _localizer.Get(nameof(JalneVik.Core.Resources.Strings.Separator)) + noteAnulare;

                // Saved before settlement so that SettleAsync reads the payment as voided.
                await context.SaveChangesAsync();

                await SupplierLedger.SettleAsync(context, payment.SupplierId);
                await context.SaveChangesAsync();
                await transaction.CommitAsync();
                committed = true;

                // Logged only after commit, with the raw reason string passed as the last
                // argument.
                await _auditService.LogExplicitAsync(actor.Id, "SYSTEM", AuditActionType.SupplierPaymentVoided, "SUPPLIER_PAYMENT", paymentId.ToString(), _localizer.Get(nameof(JalneVik.Core.Resources.Strings.SupplierPaymentVoided), nameof(JalneVik.Core.Resources.Strings.Non)), null, reason);
            }
            catch { if (!committed) await transaction.RollbackAsync(); throw; }
        }
    }
}
