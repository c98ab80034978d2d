/*
 * Returns part or all of a sold invoice line inside one database transaction. It checks the
 * current user and the sales-edit permission, then loads the line with the quantity already
 * returned. After validating the request it records an InvoiceReturn, adjusts stock and sets the
 * return's profit effect, then optionally posts a negative cash movement. The audit entry is
 * written only after the commit.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Resources;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    // ─── استرجاع الأصناف ────────────────────────────────────────────────

    /// <summary>
    /// يسترجع صنفًا من فاتورة: يسجّل حركة الاسترجاع في سجل المرتجعات (InvoiceReturn)
    /// مرتبطةً بالفاتورة الأصلية والصنف الأصلي، ويعدّل المخزون،
    /// مع دعم الاسترجاع التجريدي (بدون سداد كاش).
    /// يُعيد <see cref="ReturnItemResult"/>: الكمية والمبلغ المسترجعان.
    /// </summary>
    public async Task<ReturnItemResult> ReturnInvoiceItemAsync(int invoiceItemId, decimal quantity, string reason, bool returnToCash = true, int? shiftId = null)
    {
        var user = _auth.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get(Strings.ReturnUserRequired));
        if (!_auth.HasPermission(user, Permissions.EditSales))
            throw new UnauthorizedAccessException(Strings.ReturnNoPermission);
        int userId = user.Id;

        using var context = await _contextFactory.CreateDbContextAsync();
        using var transaction = await context.Database.BeginTransactionAsync();

        var (item, invoice, alreadyReturnedQty) = await LoadSalesLineForReturnAsync(context, invoiceItemId);
        // Quantity still returnable is the sold quantity minus earlier returns; for example, sold
        // 5 with 2 already returned leaves 3, so a request for 4 fails the check below.
        var availableQty = item.Quantity - alreadyReturnedQty;

        if (!ReturnRules.IsValidQuantity(item, quantity))
            throw new ArgumentException(Strings.ReturnQtyTooMany);

        if (quantity > availableQty)
            throw new InvalidOperationException(Strings.ReturnQtyExceedsAvailable);

        // The amount is rounded to two decimals with the default to-even rounding, so 3.335 × 3 =
        // 10.005 becomes 10.00.
        var returnedAmount = Math.Round(NetUnitPrice(invoice, item) * quantity, 2);
        // A blank or whitespace reason falls back to the stock-return text; otherwise it is
        // trimmed.
        var cleanReason = string.IsNullOrWhiteSpace(reason) ? Strings.ReturnToStock : reason.Trim();

        // 1) سجل المرتجع
        var invoiceReturn = new InvoiceReturn
        {
            InvoiceId = invoice.Id,
            InvoiceItemId = item.Id,
            ReturnDate = DateTime.UtcNow,
            Quantity = quantity,
            Amount = returnedAmount,
            Reason = returnToCash ? cleanReason : cleanReason + Strings.AbstractReturnSuffix,
            UserId = userId
        };
        context.InvoiceReturns.Add(invoiceReturn);

        // 2) تعديل المخزون
        var restockCreated = await ApplyReturnStockAsync(context, item, invoice, quantity, returnToCash, cleanReason, userId);

        // 3) أثر الاسترجاع على الربح
        invoiceReturn.ProfitEffect = ReturnProfit.OfInvoiceLine(returnedAmount, item.CostPrice * quantity, restockCreated);

        // Saving here gives the return row its Id before that Id is passed to the cash posting
        // below.
        await context.SaveChangesAsync();

        // 4) الحركة النقدية المرتبطة بالفاتورة
        var cashDescription = $"{Strings.ReturnCashDescriptionPrefix}{invoice.InvoiceNumber}{Strings.ReturnProductSeparator}{item.ProductName}"
            + $"{Strings.ReturnQuantitySeparator}{quantity.ToString(Strings.QuantityFormat)}";
        // Without cash return the refund stays abstract: nothing is posted, and the negated amount
        // is used only when cash is paid out.
        if (returnToCash)
            await PostInvoiceReturnCashAsync(context, invoice, -returnedAmount, cashDescription, userId, shiftId, invoiceReturn.Id);
        await context.SaveChangesAsync();
        // If anything above throws, the transaction is disposed uncommitted, so the return, stock
        // and cash changes are dropped together.
        await transaction.CommitAsync();

        var auditMessage = $"{Strings.AuditInvoiceReturned}{invoice.InvoiceNumber}{Strings.ReturnProductSeparator}{item.ProductName}"
            + $"{Strings.ReturnQuantitySeparator}{quantity.ToString(Strings.QuantityFormat)}"
            + $"{Strings.ReturnAmountSeparator}{returnedAmount.ToString(Strings.AmountFormat)}"
            + (returnToCash ? string.Empty : Strings.AuditReturnAbstractNoCash);
        // Logged after the commit, so a failure here cannot roll the return back.
        await _audit.LogAsync(AuditActionType.InvoiceReturned, Strings.EntityInvoice, invoice.Id.ToString(), auditMessage);

        return new ReturnItemResult(quantity, returnedAmount);
    }
}
