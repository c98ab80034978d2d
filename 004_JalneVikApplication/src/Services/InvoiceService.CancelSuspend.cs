/*
 * Cancels and suspends sales through a fresh database context per call. Cancellation loads the
 * invoice with its items and rejects deleted ones. An invoice already marked Cancelled is only
 * soft-deleted. Any other invoice first goes through SaveInvoiceAsync and the service-order reopen
 * step, and is then soft-deleted, ledger-settled and audited. Suspension saves the parked sale
 * first and then builds a best-effort audit summary from its JSON payload.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using global::JalneVik.Core.Entities;
using global::JalneVik.Core.Enums;
using global::JalneVik.Infrastructure.Data;
using global::JalneVik.Infrastructure.Ledger;
using global::JalneVik.Application.Interfaces;
using global::JalneVik.Application.Exceptions;
using global::Validation;
using Microsoft.EntityFrameworkCore;
#nullable enable

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    public async Task CancelInvoiceAsync(int invoiceId, int userId, string reason, int? customerId = null)
    {
        // The permission check runs before any context is created, so a refused caller causes no
        // database work.
        AccessGuard.EnsurePermission(authService, localizer, "Invoice.Cancel");

        using var context = await contextFactory.CreateDbContextAsync();

        // Items are loaded eagerly so the helpers that receive this tracked invoice can see its
        // lines.
        var invoice = await context.Invoices
            .Include(i => i.Items)
            .FirstOrDefaultAsync(i => i.Id == invoiceId)
            ?? throw UserErrors.WithText<ArgumentException>(new ArgumentException("Invoice not found"),                    "Error.InvoiceNotFound");

        // A soft-deleted invoice is rejected, so running the cancel a second time cannot repeat
        // the stock, order or ledger steps.
        if (invoice.IsDeleted)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException("Invoice is deleted"),                    "Error.InvoiceDeleted");

        // An invoice whose status is already Cancelled skips SaveInvoiceAsync, the reopen step and
        // ledger settlement. It only gets the soft-delete fields and an audit entry flagged
        // WasCancelled.
        if (invoice.Status == InvoiceStatus.Cancelled)
        {
            invoice.IsDeleted = true;
            invoice.DeletedAt = DateTime.UtcNow;
            invoice.DeletedReason = reason;
            await context.SaveChangesAsync();

            var data1 = JsonSerializer.Serialize(new { Reason = reason, OriginalTotal = invoice.Total, DeletedBy = userId, PaymentType = invoice.PaymentType.ToString(), WasCancelled = true });
            await auditService.LogExplicitAsync(
                userId,
                "Invoice",
                AuditActionType.Invoice_Cancel,
                "إلغاء فاتورة",
                invoice.Id.ToString(),
                $"تم إلغاء الفاتورة #{invoice.InvoiceNumber} (هدية)",
                null,
                data1,
                null
            );
            return;
        }

        // Both text arguments are the same string. For invoice number 1042 and reason "Returned",
        // each is "1042 - Returned".
        await SaveInvoiceAsync(context, invoice, userId, customerId, $"{invoice.InvoiceNumber} - {reason}", $"{invoice.InvoiceNumber} - {reason}");

        var userName = authService.CurrentUser?.FullName;
        // When the settings are unset, KeepStock defaults to true and Reopen defaults to false.
        var keepStock = await settingsService.GetSettingAsync<bool>("Invoice.Cancel.KeepStock", true);
        var reopenSetting = await settingsService.GetSettingAsync<bool>("Invoice.Cancel.Reopen", false);

        await ServiceOrderService.ReopenAfterInvoiceCancelledAsync(
            context,
            invoice,
            userId,
            userName,
            reason,
            customerId,
            keepStock,
            true,
            reopenSetting);

        // Soft-delete canceled record so it falls out of lists
        invoice.IsDeleted = true;
        invoice.DeletedAt = DateTime.UtcNow;
        invoice.DeletedReason = reason;

        // One save commits the soft-delete together with whatever the earlier helpers changed on
        // this context.
        await context.SaveChangesAsync();

        // Settlement uses the invoice's own CustomerId, not the customerId argument. It is skipped
        // when the invoice has no customer.
        if (invoice.CustomerId != null)
        {
            await global::JalneVik.Infrastructure.Ledger.CustomerLedger.SettleAsync(context, invoice.CustomerId.Value);
            await context.SaveChangesAsync();
        }

        // The audit entry is written only after every save has succeeded, so an earlier exception
        // leaves no cancel entry.
        var data = JsonSerializer.Serialize(new { Reason = reason, OriginalTotal = invoice.Total, DeletedBy = userId, PaymentType = invoice.PaymentType.ToString() });
        await auditService.LogExplicitAsync(
            userId,
            "Invoice",
            AuditActionType.Invoice_Cancel,
            "إلغاء فاتورة",
            invoice.Id.ToString(),
            $"تم إلغاء الفاتورة #{invoice.InvoiceNumber}",
            null,
            data,
            null
        );
    }

    public async Task<SuspendedInvoice> SuspendInvoiceAsync(SuspendedInvoice invoice)
    {
        using var context = await contextFactory.CreateDbContextAsync();

        // The timestamp is set before saving, so the stored value and the audited value are the
        // same.
        invoice.SuspendedAt = DateTime.UtcNow;
        context.SuspendedInvoices.Add(invoice);
        await context.SaveChangesAsync();

        var customerName = "Walk-in";
        var itemsCount = 0;
        decimal total = 0m;
        try
        {
            var jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var root = JsonSerializer.Deserialize<JsonElement>(invoice.Data, jsonOptions);
            // A missing, null or non-integer CustomerId keeps "Walk-in". An id with no matching
            // row, for example 7, gives "Customer #7".
            if (root.TryGetProperty("CustomerId", out var custIdElem) && custIdElem.ValueKind != JsonValueKind.Null && custIdElem.TryGetInt32(out var custId))
            {
                var customer = await context.Customers.FindAsync(custId);                customerName = customer?.Name ?? $"Customer #{custId}";
            }

            if (root.TryGetProperty("Items", out var itemsArr) && itemsArr.ValueKind == JsonValueKind.Array)
            {
                // Every element is counted, including elements without a Total. Items with totals
                // 10.5 and 4.5 give a count of 2 and a total of 15.
                itemsCount = itemsArr.GetArrayLength();

                foreach (var item in itemsArr.EnumerateArray())
                {
                    if (item.TryGetProperty("Total", out var totalElem))
                        total += totalElem.GetDecimal();
                }
            }
        }
        catch { }
        var auditDataPund = JsonSerializer.Serialize(new { Customer = customerName, ItemsCount = itemsCount, Total = total, SuspendedAt = invoice.SuspendedAt, Notes = invoice.Notes });

        await auditService.LogAsync(
            AuditActionType.Invoice_Suspend,
            "Suspended Invoices",
            invoice.Id.ToString(),
            "تم تعليق فاتورة",
            newValues: auditDataPund
        );

        return invoice;
    }

}
