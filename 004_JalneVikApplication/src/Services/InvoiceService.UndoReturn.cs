/*
 * Undoes one invoice return or exchange by checking the user's permission, loading the return with
 * its invoice and item, and reversing stock through the exchange or restock path. It then voids
 * the return and records the cash movement, all inside one transaction. The audit entry is written
 * only after the commit. A helper hands sold items to RestoreStockAsync on a fresh context.
 */
using Localization;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    /// <summary>
    /// Reverses a previously recorded return or exchange on an invoice.
    /// Undoes the related stock changes, voids the return record and records the reversing cash movement.
    /// </summary>
    public async Task<UndoReturnResult> UndoReturnFromInvoiceAsync(int returnId, int? returnId2)
    {
        var currentUser = authService.CurrentUser
            ?? throw new UnauthorizedAccessException(localizer.Get(Messages.errUserNotLoggedIn));

        // Permission is checked before any database context is opened, so a denied user never
        // starts a transaction.
        if (!authService.HasPermission(currentUser, Messages.permInvoiceReturns))
            throw UserErrors.WithText<UnauthorizedAccessException>(
                new UnauthorizedAccessException("Permission denied: InvoiceReturns"),
                Messages.errPermissionDeniedFormat);

        int userId = currentUser.Id;

        using var context = await contextFactory.CreateDbContextAsync();
        // Everything up to CommitAsync shares this transaction; an exception before the commit
        // leaves none of the stock, void or cash changes committed.
        using var transaction = await context.Database.BeginTransactionAsync();

        // IgnoreQueryFilters lets the return be found even when a global query filter would hide
        // it; the voided check below then decides.
        var lastReturn = await context.InvoiceReturns
            .IgnoreQueryFilters()
            .FirstOrDefaultAsync(ir => ir.Id == returnId)
            ?? throw UserErrors.WithText<ArgumentException>(
                new ArgumentException("InvoiceReturn not found."), Messages.errRecordNotFoundFormat);

        // FirstAsync throws if the invoice or item row is missing, unlike the null check used for
        // the return.
        var invoice = await context.Invoices.FirstAsync(i => i.Id == lastReturn.InvoiceId);
        var item = await context.InvoiceItems.FirstAsync(i => i.Id == lastReturn.InvoiceItemId);

        if (lastReturn.IsVoided)
            throw UserErrors.WithText<InvalidOperationException>(
                new InvalidOperationException("This return has already been undone."),
                Messages.errInvoiceReturnAlreadyUndone);

        if (invoice.IsDeleted || invoice.Status == InvoiceStatus.Cancelled)
            throw UserErrors.WithText<InvalidOperationException>(
                new InvalidOperationException("Cannot modify a cancelled or deleted invoice."),
                Messages.errInvoiceModifyForbidden);

        if (!CanUndoReturn(lastReturn, invoice))
            throw UserErrors.WithText<InvalidOperationException>(
                new InvalidOperationException("The given record is not a return."),
                Messages.errInvalidReturn);

        bool isExchange = IsExchangeReturn(lastReturn);
        bool sysReturnExchange = await settingsService.GetSettingAsync<bool>(Messages.keyReturnExchange, false);
        string refStr = Messages.refInvoicePrefix + invoice.InvoiceNumber;

        // A return that is neither an exchange nor restocked skips the stock changes but is still
        // voided and gets a cash entry.
        if (isExchange)
        {
            await ApplyExchangeAsync(context, lastReturn, item, invoice, sysReturnExchange, refStr, userId);
        }
        else if (IsRestockedReturn(lastReturn))
        {
            await ApplyReturnAsync(context, item, invoice, lastReturn.Quantity, sysReturnExchange, refStr, userId);
        }

        lastReturn.IsVoided = true;
        lastReturn.VoidedAt = DateTime.UtcNow;
        lastReturn.VoidedByUserId = userId;
        // Saving here writes the void flags before the cash movement is added; both stay
        // uncommitted until CommitAsync.
        await context.SaveChangesAsync();

        // For an exchange the sign flips: with ExchangeAmount 120 and Amount 100 the result is
        // -(120 - 100) = -20, while a plain return of 100 gives 100.
        decimal moneyRefunded = isExchange ? -(lastReturn.ExchangeAmount.Value - lastReturn.Amount) : lastReturn.Amount;

        string desc = $"{Messages.refInvoicePrefix}{invoice.InvoiceNumber} for {item.ProductName} — qty {lastReturn.Quantity:G}";
        await RecordReturnAsync(context, invoice, moneyRefunded, desc, userId, returnId2, lastReturn.Id, true);

        await context.SaveChangesAsync();
        await transaction.CommitAsync();

        // The audit entry comes after the commit, so a failure here does not undo the reversal.
        await auditService.LogAsync(AuditActionType.InvoiceReturnUndone, Messages.auditVoidComplete, invoice.Id.ToString(),
            $"Reversed return from invoice {invoice.InvoiceNumber} for {item.ProductName} — qty {lastReturn.Quantity:G} — {(isExchange ? Messages.catCashBackOut : Messages.catCashSaleAdjustment)} {moneyRefunded:F2}");

        return new UndoReturnResult(lastReturn.Quantity, moneyRefunded);
    }

    private async Task RestockItemsAsync(List<InvoiceItem> items, int userId)
    {
        // Uses its own context rather than one from a caller, so these stock changes are not part
        // of any undo transaction.
        using var context = await contextFactory.CreateDbContextAsync();
        await RestoreStockAsync(context, items, userId);
    }
}
