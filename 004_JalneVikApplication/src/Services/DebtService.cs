/*
 * Records, reverses and reports changes to a customer's debt: payments, manual debt, voids of
 * manual debt and cash pay-outs of credit. Each write method checks a permission, rounds the
 * amount to two places and opens its own context and transaction. It saves the new row, runs
 * CustomerLedger.SettleAsync, saves again and commits, and only then writes an audit entry with a
 * JSON snapshot. The read methods use no-tracking queries and map invoices, return lines, payments
 * and adjustments into DebtHistoryItemDto rows merged by date. The history view is newest first
 * and keeps voided rows and cash invoices, while the statement view is oldest first, on-account
 * only and without voided rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Interfaces;
using JalneVik.Core.Constants;
using Validation;

namespace JalneVik.Application.Services
{
    public partial class DebtService : IDebtService
    {
        /// <summary>
        /// The injected services are the only state shared between calls; every method creates and
        /// disposes its own DbContext from the factory, so no tracked entities survive from one
        /// call to the next.
        /// </summary>
        private readonly IStringLocalizer _localizer;
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;
        private readonly IAuthService _authService;

        public DebtService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, IStringLocalizer localizer, IAuthService authService)
        {
            _authService = authService;
            _localizer = localizer;
            _contextFactory = contextFactory;
            _auditService = auditService;
        }

        /// <summary>
        /// invoiceIds lets the caller name the invoices this payment should go to; null is passed
        /// to the ledger as an empty array. affectsCashDrawer is stored on the payment row and
        /// later read through DrawerCash.CameIn in the history view.
        /// </summary>
        public async Task RecordPaymentAsync(int customerId, decimal amount, string notes, int userId, PaymentMethod paymentMethod = PaymentMethod.Cash, bool affectsCashDrawer = true, IReadOnlyList<int>? invoiceIds = null)
        {
            // Rounding happens before the positive check, so 0.004 becomes 0.00 and is rejected,
            // while 2.345 is stored as 2.35.
            amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
            if (amount <= 0) throw UserErrors.WithText(new ArgumentException("Debt payment amount must be greater than zero."), "debt.payment.positive");
            // The permission is checked after the amount check here, so a non-positive amount is
            // reported even to a user without the right.
            AccessGuard.RequirePermission(_authService, _localizer, PermissionKeys.CustomerPayDebt);

            await using var context = await _contextFactory.CreateDbContextAsync();
            // The insert, the ledger allocation and the settlement share this transaction; if any
            // step throws, the transaction is disposed without a commit and none of the changes
            // remain.
            await using var transaction = await context.Database.BeginTransactionAsync();

            var customer = await context.Customers.FindAsync(customerId)
                ?? throw UserErrors.WithText(new Exception("Customer not found."), "shared.notFound");

            // The payment may not exceed the customer's stored TotalDebt, so a customer whose
            // stored debt is zero cannot receive a payment through this method.
            AmountValidator.EnsureNotExceeds(amount, customer.TotalDebt, _localizer);

            var debtPayment = new DebtPayment
            {
                CustomerId = customerId,
                Amount = amount,
                PaymentMethod = paymentMethod,
                AffectsCashDrawer = affectsCashDrawer,
                PaymentDate = DateTime.UtcNow,
                UserId = userId,
                Notes = notes
            };

            context.DebtPayments.Add(debtPayment);
            // This first save writes the payment row before the ledger helpers are given the
            // payment.
            await context.SaveChangesAsync();

            // The ledger receives the saved payment and the requested invoice ids; the settlement
            // pass and the second save follow so both are written before the commit.
            await CustomerLedger.ChooseAsync(context, debtPayment, invoiceIds ?? Array.Empty<int>());
            await CustomerLedger.SettleAsync(context, customerId);
            await context.SaveChangesAsync();
            await transaction.CommitAsync();

            // The snapshot is built after the commit and reads TotalDebt from the tracked
            // customer. Its Date is a new UtcNow and can differ slightly from PaymentDate. An
            // audit failure at this point does not undo the committed payment.
            var snapshot = System.Text.Json.JsonSerializer.Serialize(new { Customer = customer.Name, Amount = amount, NewBalance = customer.TotalDebt, Notes = notes, Date = DateTime.UtcNow });
            await _auditService.LogExplicitAsync(userId, "FINANCE", AuditActionType.DebtPaymentReceived, "Debt Payment", customerId.ToString(), _localizer.Get("debt.auditReceived", "Receive Debt Payment"), null, snapshot, null);
        }

        public async Task AddManualDebtAsync(int customerId, decimal amount, string reason, int userId)
        {
            // Unlike RecordPaymentAsync, the permission is checked before the amount is rounded
            // and validated. There is no upper limit on the amount.
            AccessGuard.RequirePermission(_authService, _localizer, PermissionKeys.CustomerAddDebt);
            amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
            if (amount <= 0) throw new InvalidOperationException(_localizer.Get("debt.positive"));

            await using var context = await _contextFactory.CreateDbContextAsync();
            await using var transaction = await context.Database.BeginTransactionAsync();

            var customer = await context.Customers.FindAsync(customerId)
                ?? throw UserErrors.WithText(new Exception("Customer not found."), "shared.notFound");

            // هەڵسوکەی بەهێن: زیادکردنی قەرزی دەستی
            var adjustment = new DebtAdjustment
            {
                CustomerId = customerId,
                Amount = amount, 
                Reason = reason, 
                Date = DateTime.UtcNow,
                UserId = userId
            };

            context.DebtAdjustments.Add(adjustment);
            // The adjustment is saved before settlement, so the settlement pass runs with the new
            // row present. It is then saved again and committed as one unit.
            await context.SaveChangesAsync();
            await CustomerLedger.SettleAsync(context, customerId);
            await context.SaveChangesAsync();
            await transaction.CommitAsync();

            // The snapshot reads TotalDebt from the tracked customer after the commit.
            var snapshot = System.Text.Json.JsonSerializer.Serialize(new { Customer = customer.Name, Amount = amount, Reason = reason, NewBalance = customer.TotalDebt, Date = DateTime.UtcNow });
            await _auditService.LogExplicitAsync(userId, "FINANCE", AuditActionType.ManualDebtAdded, "Debt Payment", customerId.ToString(), _localizer.Get("debt.auditAdded", "Add Manual Debt"), null, snapshot, null);
        }

        public async Task VoidManualDebtAsync(int adjustmentId, string voidReason, int userId)
        {
            // Voiding a manual debt is gated by the CustomerVoidPayment permission.
            AccessGuard.RequirePermission(_authService, _localizer, PermissionKeys.CustomerVoidPayment);
            await using var context = await _contextFactory.CreateDbContextAsync();
            await using var transaction = await context.Database.BeginTransactionAsync();

            var adjustment = await context.DebtAdjustments.FirstOrDefaultAsync(a => a.Id == adjustmentId)
                ?? throw UserErrors.WithText(new Exception("Adjustment not found."), "shared.notFound");

            // A second void of the same row is refused, and opening-balance and pay-out kinds can
            // never be voided here, so those entries can only change through other code.
            if (adjustment.IsVoided) throw UserErrors.WithText(new InvalidOperationException("Adjustment is already voided."), "debt.alreadyVoided");
            if (adjustment.Kind == InvoiceHistoryNumber.OpeningKind) throw new BusinessRuleException(_localizer.Get("account.openingNotVoidable"));
            if (adjustment.Kind == InvoiceHistoryNumber.PayoutKind) throw new BusinessRuleException(_localizer.Get("debt.payoutNotVoidable"));

            var customer = await context.Customers.FindAsync(adjustment.CustomerId)
                ?? throw UserErrors.WithText(new Exception("Customer not found."), "shared.notFound");

            // The row is flagged rather than deleted. GetManualDebtsAsync and the statement ledger
            // filter it out, while the history view still lists it with IsVoided set.
            adjustment.IsVoided = true;
            // The void reason is appended to the old reason; with the default format, "Late fee"
            // and "wrong customer" give "Late fee | Void Reason: wrong customer".
            adjustment.Reason = $"{adjustment.Reason} | {string.Format(_localizer.Get("debt.voidReasonFmt", "Void Reason: {0}"), voidReason)}";

            await context.SaveChangesAsync();
            // Settlement runs after the flag is saved, then a second save and the commit make the
            // void and its effects one unit.
            await CustomerLedger.SettleAsync(context, customer.Id);
            await context.SaveChangesAsync();
            await transaction.CommitAsync();

            var snapshot = System.Text.Json.JsonSerializer.Serialize(new { Customer = customer.Name, Amount = adjustment.Amount, VoidReason = voidReason, NewBalance = customer.TotalDebt, Date = DateTime.UtcNow });
            await _auditService.LogExplicitAsync(userId, "FINANCE", AuditActionType.ManualDebtVoided, "Debt Adjustment", adjustmentId.ToString(), _localizer.Get("debt.auditVoided", "Void Manual Debt"), null, snapshot, null);
        }

        /// <summary>
        /// Returns the customer's non-voided adjustments oldest first. There is no filter on Kind,
        /// so opening-balance and pay-out rows are included.
        /// </summary>
        public async Task<IEnumerable<DebtAdjustment>> GetManualDebtsAsync(int customerId)
        {
            await using var context = await _contextFactory.CreateDbContextAsync();
            return await context.DebtAdjustments
                                .AsNoTracking()
                                .Where(a => a.CustomerId == customerId && !a.IsVoided)
                                .OrderBy(a => a.Date)
                                .ToListAsync();
        }

        /// <summary>
        /// Only BankTransfer gets the bank label; every other PaymentMethod value is shown with the
        /// cash label.
        /// </summary>
        string PaymentMethodDisplay(PaymentMethod m) => _localizer.Get(m == PaymentMethod.BankTransfer ? PaymentMethodNumber.BankTransferKey : PaymentMethodNumber.CashKey);

        /// <summary>درێژەی مێژووی هەڵسوکەوتی سەرجەم قەرزەکان بۆ ئەو کڕیارەی</summary>
        public async Task<IEnumerable<DebtHistoryItemDto>> GetDebtHistoryAsync(int customerId)
        {
            await using var context = await _contextFactory.CreateDbContextAsync();

            // Deleted and cancelled invoices are excluded, but both cash and credit invoices are
            // kept, so this view also shows sales that never created debt.
            var invoiceRows = await context.Invoices
                                  .AsNoTracking()
                                  .Where(invoice => invoice.CustomerId == customerId && !invoice.IsDeleted && invoice.Status != InvoiceStatus.Cancelled)
                                  .Select(invoice => new { invoice.Id, invoice.Date, invoice.InvoiceNumber, invoice.Total, invoice.PaymentType, invoice.Notes, invoice.PaymentMethod, invoice.PaidAmount, invoice.ReturnedAmount, invoice.IsPaid })
                                  .ToListAsync();

            // Keyed by invoice id so each invoice row can test for a redemption; ToDictionaryAsync
            // throws if two redemptions of this customer share one InvoiceId.
            var loyaltyRedemptions = await context.LoyaltyRedemptions
                                  .AsNoTracking()
                                  .Where(r => r.CustomerId == customerId)
                                  .ToDictionaryAsync(r => r.InvoiceId);

            var invoices = invoiceRows
                                  .Select(invoice =>
                                  {
                                      var loyaltyNote = loyaltyRedemptions.ContainsKey(invoice.Id) ? _localizer.Get("debt.loyaltyRedeemed") : "";
                                      // Notes are joined only when both exist: notes "gift" plus a
                                      // redemption give "gift: " followed by the localized
                                      // redemption text. Otherwise whichever one is non-empty is
                                      // used.
                                      var notes = string.IsNullOrEmpty(invoice.Notes) ? loyaltyNote : string.IsNullOrEmpty(loyaltyNote) ? invoice.Notes : invoice.Notes + ": " + loyaltyNote;
                                      // The net total is clamped at zero: total 100 with 30
                                      // returned gives 70, and 120 returned gives 0. Amount below
                                      // stays the gross Total because returns get their own lines.
                                      // Cash invoices count as fully paid with nothing remaining.
                                      // A credit invoice with net 70 and 50 paid shows 20
                                      // remaining. PaymentMethod is null only for a credit invoice
                                      // whose method is Cash.
                                      var netTotal = Math.Max(0, invoice.Total - invoice.ReturnedAmount);
                                      return new DebtHistoryItemDto
                                      {
                                          Id = invoice.Id,
                                          Date = invoice.Date,
                                          Type = invoice.PaymentType == PaymentType.Credit ? _localizer.Get(InvoiceHistoryNumber.CreditInvoiceKey) : _localizer.Get(InvoiceHistoryNumber.CashInvoiceKey),
                                          Reference = invoice.InvoiceNumber,
                                          Amount = invoice.Total,
                                          Notes = notes,
                                          InvoiceId = invoice.Id,
                                          IsPaid = invoice.PaymentType == PaymentType.Cash || invoice.IsPaid,
                                          PaymentMethod = invoice.PaymentType != PaymentType.Credit || invoice.PaymentMethod != PaymentMethod.Cash ? invoice.PaymentMethod : null,
                                          PaidAmount = invoice.PaymentType == PaymentType.Cash ? netTotal : invoice.PaidAmount,
                                          RemainingAmount = invoice.PaymentType == PaymentType.Cash ? 0 : Math.Max(0, netTotal - invoice.PaidAmount),
                                          SettlementStatus = invoice.PaymentType == PaymentType.Cash ? null : LedgerText.Status(netTotal, invoice.PaidAmount)
                                      };
                                  })
                                  .ToList();

            // Map keyed by payment id; GetValueOrDefault leaves Settles null for a payment that
            // has no entry.
            var settlementNotes = await LoadSettlementNotesAsync(context, customerId);

            // All payments are loaded, voided ones included and flagged, and their amounts are
            // negated so they read as reductions next to invoice amounts.
            var payments = (await context.DebtPayments
                                    .AsNoTracking()
                                    .Where(p => p.CustomerId == customerId)
                                    .ToListAsync())
                                    .Select(p => new DebtHistoryItemDto
                                    {
                                        Id = p.Id,
                                        Date = p.PaymentDate,
                                        Type = _localizer.Get(TransactionText.DebtPaymentKey),
                                        Reference = PaymentMethodDisplay(p.PaymentMethod),
                                        Amount = -p.Amount,
                                        Notes = p.Notes,
                                        InvoiceId = null,
                                        IsPaid = true,
                                        IsVoided = p.IsVoided,
                                        PaymentMethod = p.PaymentMethod,
                                        Settles = settlementNotes.GetValueOrDefault(p.Id),
                                        MovedDrawerCash = DrawerCash.CameIn(p)
                                    })
                                    .ToList();

            // Adjustments are listed whether voided or not; ToHistoryItem decides labels and
            // remaining amounts.
            var adjustments = (await context.DebtAdjustments
                                        .AsNoTracking()
                                        .Where(a => a.CustomerId == customerId)
                                        .ToListAsync())
                                        .Select(ToHistoryItem)
                                        .ToList();

            // Only credit invoices with a non-zero ReturnedAmount get a separate return line, so
            // returns on cash invoices are not shown as their own rows.
            var withReturns = invoiceRows
                .Where(invoice => invoice.PaymentType == PaymentType.Credit && invoice.ReturnedAmount != 0)
                .Select(invoice => (invoice.Id, invoice.Date, invoice.InvoiceNumber, invoice.Total, invoice.ReturnedAmount))
                .ToList();
            List<DebtHistoryItemDto> returnItems = await LoadInvoiceReturnItemsAsync(context, withReturns);

            // Sorted newest first. OrderByDescending is stable, so rows with equal dates keep the
            // order invoices, payments, adjustments, returns.
            return invoices
                .Concat(payments)
                .Concat(adjustments)
                .Concat(returnItems)
                .OrderByDescending(x => x.Date)
                .ToList();
        }

        /// <summary>
        /// Builds one return line per invoice passed in. Each line reuses the invoice's Id, so an
        /// invoice and its return line share Id and InvoiceId and differ by Type.
        /// </summary>
        async Task<List<DebtHistoryItemDto>> LoadInvoiceReturnItemsAsync(JalneVikDbContext context, List<(int Id, DateTime Date, string InvoiceNumber, decimal Total, decimal ReturnedAmount)> withReturns)
        {
            // An empty input returns at once and skips the database query.
            if (withReturns.Count == 0) return new List<DebtHistoryItemDto>();

            var invoiceIds = withReturns.Select(i => i.Id).ToList();

            // Collapses all returns of an invoice into one row holding the latest ReturnDate.
            var returns = await context.InvoiceReturns
                .AsNoTracking()
                .Where(r => invoiceIds.Contains(r.InvoiceId))
                .GroupBy(r => r.InvoiceId)
                .Select(g => new { InvoiceId = g.Key, ReturnDate = g.Max(r => r.ReturnDate) })
                .ToListAsync();

            var returnDates = returns.ToDictionary(r => r.InvoiceId, r => r.ReturnDate);

            var items = withReturns
                                    .Select(i => new DebtHistoryItemDto
                                    {
                                        Id = i.Id,
                                        Date = returnDates.TryGetValue(i.Id, out var returnDate) ? returnDate : i.Date,
                                        Type = _localizer.Get(LedgerText.ReturnLineKey(i.ReturnedAmount)),
                                        Reference = _localizer.Get(LedgerText.ReturnLineKey(i.ReturnedAmount)) + ": " + i.InvoiceNumber,
                                        Amount = -Math.Min(i.ReturnedAmount, i.Total),
                                        InvoiceId = i.Id,
                                        IsPaid = true
                                    })
                                    .ToList();

            return items;
        }

        /// <summary>
        /// Type is chosen by Kind in the order opening, prepaid, pay-out, and any other kind is
        /// shown as manual debt. Reference and Notes both come from LedgerText.LineText. Entries
        /// with Amount of zero or less, fully paid entries and pay-outs count as paid. Remaining
        /// and status are shown only for positive, non-voided, non-pay-out rows: amount 50 with 20
        /// paid leaves 30.
        /// </summary>
        DebtHistoryItemDto ToHistoryItem(DebtAdjustment a) => new DebtHistoryItemDto
        {
            Id = a.Id,
            Date = a.Date,
            Type = a.Kind == InvoiceHistoryNumber.OpeningKind ? _localizer.Get(AccountOpeningNumber.DebtKey) : a.Kind == AccountOpeningNumber.PrepaidKind ? _localizer.Get(AccountOpeningNumber.PrepaidKey) : a.Kind == InvoiceHistoryNumber.PayoutKind ? _localizer.Get("debt.payoutReason") : _localizer.Get(TransactionText.ManualDebtKey),
            Reference = LedgerText.LineText(a.Kind, a.Reason, Localize),
            Amount = a.Amount, 
            Notes = LedgerText.LineText(a.Kind, a.Reason, Localize),
            InvoiceId = null,
            IsPaid = a.Amount <= 0 || a.PaidAmount >= a.Amount || a.Kind == InvoiceHistoryNumber.PayoutKind,
            IsVoided = a.IsVoided,
            PaidAmount = a.Amount > 0 ? a.PaidAmount : 0,
            RemainingAmount = a.Amount > 0 && !a.IsVoided && a.Kind != InvoiceHistoryNumber.PayoutKind ? Math.Max(0m, a.Amount - a.PaidAmount) : 0,
            SettlementStatus = a.Amount > 0 && !a.IsVoided && a.Kind != InvoiceHistoryNumber.PayoutKind ? LedgerText.Status(a.Amount, a.PaidAmount) : null
        };

        /// <summary>
        /// Method group passed to LedgerText.LineText so it can localize keys through this
        /// service's localizer.
        /// </summary>
        string Localize(string key) => _localizer.Get(key);

        /// <summary>
        /// Builds the statement oldest first. It keeps only invoices selected by
        /// CustomerLedger.OnAccount, leaves out voided payments and adjustments, and adds a return
        /// line for each of those invoices with a non-zero ReturnedAmount.
        /// </summary>
        public async Task<List<DebtHistoryItemDto>> GetDebtStatementLedgerAsync(int customerId)
        {
            await using var context = await _contextFactory.CreateDbContextAsync();

            var invoiceRows = await CustomerLedger.OnAccount(context.Invoices.AsNoTracking(), customerId)
                .Select(invoice => new { invoice.Id, invoice.Date, invoice.InvoiceNumber, invoice.Total, invoice.Notes, invoice.PaymentMethod, invoice.PaidAmount, invoice.ReturnedAmount })
                .ToListAsync();

            // Every row is labelled as a credit invoice. The net total is clamped first and then
            // the remainder: net 70 with 90 paid leaves 0 and counts as paid.
            var invoices = invoiceRows
                .Select(invoice => new DebtHistoryItemDto
                {
                    Id = invoice.Id,
                    Date = invoice.Date,
                    Type = _localizer.Get(InvoiceHistoryNumber.CreditInvoiceKey),
                    Reference = invoice.InvoiceNumber,
                    Amount = invoice.Total,
                    Notes = invoice.Notes,
                    InvoiceId = invoice.Id,
                    PaymentMethod = invoice.PaymentMethod,
                    PaidAmount = invoice.PaidAmount,
                    RemainingAmount = Math.Max(0m, Math.Max(0m, invoice.Total - invoice.ReturnedAmount) - invoice.PaidAmount),
                    SettlementStatus = LedgerText.Status(Math.Max(0m, invoice.Total - invoice.ReturnedAmount), invoice.PaidAmount),
                    IsPaid = Math.Max(0m, invoice.Total - invoice.ReturnedAmount) - invoice.PaidAmount <= 0
                })
                .ToList();

            // Ids of invoices with returns; when there are none, the InvoiceReturns query below is
            // skipped and an empty date map is used.
            List<int> withReturns = invoiceRows.Where(invoice => invoice.ReturnedAmount != 0).Select(invoice => invoice.Id).ToList();

            var returnDates = withReturns.Count == 0
                ? new Dictionary<int, DateTime>()
                : (await context.InvoiceReturns
                    .AsNoTracking()
                    .Where(r => withReturns.Contains(r.InvoiceId))
                    .GroupBy(r => r.InvoiceId)
                    .Select(g => new { InvoiceId = g.Key, ReturnDate = g.Max(r => r.ReturnDate) })
                    .ToListAsync()
                    )
                    .ToDictionary(r => r.InvoiceId, r => r.ReturnDate);

            // Unlike the history view, Reference is the bare invoice number, and IsPaid is left at
            // its default.
            var returnLines = invoiceRows
                              .Where(invoice => invoice.ReturnedAmount != 0)
                              .Select(invoice => new DebtHistoryItemDto
                              {
                                  Id = invoice.Id,
                                  Date = returnDates.TryGetValue(invoice.Id, out var returnDate) ? returnDate : invoice.Date,
                                  Type = _localizer.Get(LedgerText.ReturnLineKey(invoice.ReturnedAmount)),
                                  Reference = invoice.InvoiceNumber,
                                  Amount = -Math.Min(invoice.ReturnedAmount, invoice.Total),
                                  InvoiceId = invoice.Id
                              })
                              .ToList();

            var settlementNotes = await LoadSettlementNotesAsync(context, customerId);

            // Payments here omit IsPaid, IsVoided and MovedDrawerCash, which the history view
            // sets.
            var payments = (await context.DebtPayments
                                     .AsNoTracking()
                                     .Where(p => p.CustomerId == customerId && !p.IsVoided)
                                    .ToListAsync())
                                    .Select(p => new DebtHistoryItemDto
                                    {
                                        Id = p.Id,
                                        Date = p.PaymentDate,
                                        Type = _localizer.Get(TransactionText.DebtPaymentKey),
                                        Reference = PaymentMethodDisplay(p.PaymentMethod),
                                        Amount = -p.Amount,
                                        Notes = p.Notes,
                                        PaymentMethod = p.PaymentMethod,
                                        Settles = settlementNotes.GetValueOrDefault(p.Id)
                                    })
                                    .ToList();

            var adjustments = (await context.DebtAdjustments
                                        .AsNoTracking()
                                        .Where(a => a.CustomerId == customerId && !a.IsVoided)
                                        .ToListAsync())
                                        .Select(ToHistoryItem)
                                        .ToList();

            // Sorted oldest first. OrderBy is stable, so equal dates keep the order invoices,
            // returns, payments, adjustments.
            return invoices
                .Concat(returnLines)
                .Concat(payments)
                .Concat(adjustments)
                .OrderBy(x => x.Date)
                .ToList();
        }

        /// <summary>جێگرەوەی بڕای قەرزداری کڕیار (Cached) بەپێی ئەو تۆمارانەی لەنێو بازنە هەڵسوکەوتەکانی ناو بەکارهێنەر لێکدانەوەیان هەیە</summary>
        public async Task RecalculateDebtAsync(int customerId)
        {
            // No permission check and no audit entry; it only runs the settlement pass inside its
            // own transaction and commits it.
            await using var context = await _contextFactory.CreateDbContextAsync();
            await using var transaction = await context.Database.BeginTransactionAsync();

            await CustomerLedger.SettleAsync(context, customerId);
            await context.SaveChangesAsync();
            await transaction.CommitAsync();
        }

        public async Task PayOutCreditAsync(int customerId, decimal amount, int? cashDrawerSessionId)
        {
            AccessGuard.RequirePermission(_authService, _localizer, PermissionKeys.CustomerPayDebt);
            // The acting user comes from the auth service rather than a parameter, and both the
            // adjustment and the drawer entry record that user.
            var actingUser = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get("auth.notAuthenticated"));

            amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
            if (amount <= 0) throw new InvalidOperationException(_localizer.Get("debt.positive"));

            await using var context = await _contextFactory.CreateDbContextAsync();
            await using var transaction = await context.Database.BeginTransactionAsync();

            var customer = await context.Customers.FirstOrDefaultAsync(c => c.Id == customerId)
                ?? throw UserErrors.WithText(new Exception("Customer not found."), "shared.notFound");

            // The settlement result's Balance is negated to get the credit: a balance of -80 gives
            // a credit of 80.
            var customerCredit = -(await CustomerLedger.SettleAsync(context, customerId)).Balance;
            // A customer who owes money has negative credit, so any positive amount is refused and
            // the message shows 0.00. Otherwise, with a credit of 80, 80.00 passes and 80.01
            // fails.
            if (amount > Math.Round(customerCredit, 2)) throw new BusinessRuleException(string.Format(_localizer.Get("debt.exceedsBalance"), Math.Max(0, customerCredit).ToString("0.00")));

            CashDrawerSession? session = null;
            // A null, zero or negative session id means no drawer session is looked up and no
            // drawer entry is made.
            if (cashDrawerSessionId.HasValue && cashDrawerSessionId.Value > 0)
            {
                session = await context.CashDrawerSessions.FirstOrDefaultAsync(s => s.Id == cashDrawerSessionId.Value);
                // The property pattern rejects both a session that was not found and one with a
                // ClosedAt value.
                if (session is not { ClosedAt: null }) throw new InvalidOperationException(_localizer.Get("cashSession.noOpenForDebt"));
            }

            // The pay-out is a positive adjustment of the pay-out kind. VoidManualDebtAsync
            // refuses to void it, and ToHistoryItem treats it as paid with nothing remaining.
            context.DebtAdjustments.Add(new DebtAdjustment
            {
                CustomerId = customerId,
                Amount = amount,
                Kind = InvoiceHistoryNumber.PayoutKind,
                Reason = _localizer.Get("debt.payoutReason", "Cash Pay-out"),
                Date = DateTime.UtcNow,
                UserId = actingUser.Id
            });

            if (session != null)
            {
                // The cash leaving the drawer is recorded as a negative ManualOut whose reason is
                // the localized prefix followed by the customer's name.
                context.CashDrawerTransactions.Add(new CashDrawerTransaction
                {
                    CashDrawerSessionId = session.Id,
                    Amount = -amount,
                    Type = CashDrawerTransactionType.ManualOut,
                    Reason = _localizer.Get("drawer.debtPayoutReason") + customer.Name,
                    Date = DateTime.UtcNow,
                    UserId = actingUser.Id.ToString(),
                    UserName = actingUser.FullName
                });
            }

            // One save writes the adjustment and any drawer entry together. Settlement then runs
            // again so it includes the pay-out, followed by a second save and the commit.
            await context.SaveChangesAsync();
            await CustomerLedger.SettleAsync(context, customerId);
            await context.SaveChangesAsync();
            await transaction.CommitAsync();

            var snapshot = System.Text.Json.JsonSerializer.Serialize(new { Customer = customer.Name, Amount = amount, NewBalance = customer.TotalDebt });
            // Audited under DebtPaymentReversed with the fixed description "Credit Payout" and the
            // acting user's id.
            await _auditService.LogExplicitAsync(actingUser.Id, "FINANCE", AuditActionType.DebtPaymentReversed, "Debt Payment", customerId.ToString(), "Credit Payout", null, snapshot, null);
        }

        public async Task<decimal> GetCurrentBalanceAsync(int customerId)
        {
            await using var context = await _contextFactory.CreateDbContextAsync();
            // Reads the stored TotalDebt without running settlement; an unknown customer id yields
            // 0 because FirstOrDefault returns the decimal default.
            return await context.Customers.AsNoTracking().Where(c => c.Id == customerId).Select(c => c.TotalDebt).FirstOrDefaultAsync();
        }
    }
}
