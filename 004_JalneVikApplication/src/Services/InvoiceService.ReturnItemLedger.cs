/*
 * Handles a return against one invoice line inside a single transaction. It checks the user and
 * permission first, then loads the line with its already-returned quantity and validates the
 * request. It saves the return row, then books the ledger entry, which points at that row. The
 * audit entry is written only after commit, so a failed audit call leaves the committed return in
 * place.
 */
using JalneVik.Application.DTOs;
using JalneVik.Application.Extensions;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    public async Task<ReturnItemResult> ReturnItemAsync(
        int invoiceItemId, decimal quantityToReturn, string reason, bool restock,
        int? paymentMethodId = null)
    {
        var currentUser = authService.CurrentUser
            ?? throw new UnauthorizedAccessException(localizer.Get(UserErrors.NotLoggedInKey));
        if (!authService.HasPermission(currentUser, UserErrors.ReturnItemsPermission))
            throw UserErrors.WithText(
                new UnauthorizedAccessException(UserErrors.NoReturnPermission),
                UserErrors.NoReturnPermissionKey);
        var effectiveUserId = currentUser.Id;
        using var ctx = await contextFactory.CreateDbContextAsync();
        // If anything throws before the commit, disposing the uncommitted transaction rolls back
        // both saves.
        using var tx = await ctx.Database.BeginTransactionAsync();

        var (item, invoice, alreadyReturned) = await GetProductStockChangeAsync(ctx, invoiceItemId);
        // Example: 5 sold and 2 already returned leaves 3, so asking to return 4 fails the check
        // below.
        var remainingBefore = item.Quantity - alreadyReturned;

        if (!ReturnRules.IsValidQuantity(item, quantityToReturn))
            throw UserErrors.WithText(
                new ArgumentException(UserErrors.InvalidReturnQuantity),
                UserErrors.InvalidReturnQuantityKey);

        if (quantityToReturn > remainingBefore)
            throw UserErrors.WithText(
                new InvalidOperationException(UserErrors.OnlyRemainingQtyReturnable),
                UserErrors.OnlyRemainingQtyReturnableKey);

        // Rounding to two decimals is applied after multiplying, so a unit price of 3.333 times 3
        // gives 10.00, not 9.99.
        var amount = Math.Round(GetProrataUnitPrice(invoice, item) * quantityToReturn, 2);
        var safeReason = string.IsNullOrWhiteSpace(reason) ? UserErrors.CustomerReturn : reason.Trim();

        var invReturn = new InvoiceReturn
        {
            InvoiceId = invoice.Id,
            InvoiceItemId = item.Id,
            ReturnDate = DateTime.UtcNow,
            Quantity = quantityToReturn,
            Amount = amount,
            Reason = restock ? safeReason : safeReason + UserErrors.ReturnRestockCashierFlag
        };
        invReturn.UserId = effectiveUserId;
        ctx.InvoiceReturns.Add(invReturn);
        // The restock outcome is stored as returned by the helper, which may differ from the
        // requested restock flag.
        invReturn.Restocked = await TryReturnItemAsync(ctx, item, invoice, quantityToReturn, restock, safeReason, effectiveUserId);
        invReturn.ProfitEffect = Helpers.ReturnProfit.OfInvoiceLine(amount, item.CostPrice * quantityToReturn, invReturn.Restocked.Value);
        // This save assigns invReturn.Id, which the ledger entry below must reference, so it has
        // to come first.
        await ctx.SaveChangesAsync();

        await RecordReturnAsync(ctx, invoice, -amount,
            string.Format(UserErrors.ReturnInvoiceLedgerLine, invoice.InvoiceNumber, item.ProductName, quantityToReturn),
            effectiveUserId, paymentMethodId, invReturn.Id, false);
        await ctx.SaveChangesAsync();

        // Committing before the audit call keeps the audit write outside the transaction.
        await tx.CommitAsync();

        await auditService.LogAsync(AuditActionType.ItemReturned,
            UserErrors.RoleReturnItem,
            invoice.Id.ToString(),
            string.Format(UserErrors.ReturnAuditLine, invoice.InvoiceNumber, item.ProductName, quantityToReturn, amount)
            + (restock ? string.Empty : UserErrors.ReturnAuditDamagedSuffix));

        return new ReturnItemResult(quantityToReturn, amount);
    }
}
