/*
 * Deletes sales invoices, records suspended (held) invoice drafts and restocks inventory from item
 * lists, each call opening its own short-lived database context from the factory. Deletion depends
 * on the invoice's status. An on-hold invoice is only soft-deleted and audited. Any other invoice
 * is reversed through ReverseInvoiceAsync, has its linked service order reopened, is soft-deleted,
 * has its customer ledger re-settled and is then audited. Suspension saves the draft first and
 * only afterwards reads its stored JSON to build an audit summary.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Interfaces.Repositories;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Ledger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace JalneVik.Application.Services
{
    public partial class InvoiceService : IInvoiceService
    {
        public async Task DeleteInvoiceAsync(int id, string reason, int userId, int? locationId = null)
        {
            // The permission check comes before any database work, so a caller without
            // "Invoices.Delete" never opens a context.
            PermissionGuard.Demand(_currentUserService, _sessionService, "Invoices.Delete");

            using var dbContext = await _dbContextFactory.CreateDbContextAsync();
            // The invoice's items are loaded with it in this context before the invoice is handed
            // to the reversal and order-reopening calls.
            var invoice = await dbContext.Invoices
                .Include(i => i.Items)
                .FirstOrDefaultAsync(i => i.Id == id);

            if (invoice == null) throw new ArgumentException("الفاتورة غير موجودة");
            // A second delete is refused here, so the reversal can never run twice for the same
            // invoice.
            if (invoice.IsDeleted) throw new InvalidOperationException("الفاتورة محذوفة بالفعل");

            if (invoice.Status == InvoiceStatus.OnHold)
            {
                // Suspended invoices have no payments, no stock changes, no customer debt impact.
                invoice.IsDeleted = true;
                invoice.DeletedAt = DateTime.UtcNow;
                invoice.DeletedReason = reason;
                await dbContext.SaveChangesAsync();

                // Audit trail
                var snapshot = JsonSerializer.Serialize(new
                {
                    InvoiceNumber = invoice.InvoiceNumber,
                    Total = invoice.Total,
                    UserId = userId,
                    PaymentType = invoice.PaymentType.ToString(),
                    WasOnHold = true
                });
                await _auditService.LogExplicitAsync(userId, "إلغاء فاتورة", AuditActionType.DeleteSale, "فاتورة", id.ToString(), $"تم إلغاء فاتورة #{invoice.InvoiceNumber} (معلقة)", updatedEntity: snapshot);
                return;
            }

            // Full cancellation logic for restored/open invoices
            await ReverseInvoiceAsync(
                dbContext, invoice, userId, locationId,
                $"تم إلغاء/حذف فاتورة #{invoice.InvoiceNumber}: {reason}",
                $"تم إلغاء/حذف فاتورة #{invoice.InvoiceNumber}: {reason}");

            // ── REOPEN LINKED ORDER (if order was auto-closed by this sale) ──
            await ServiceOrderService.ReopenAfterInvoiceCancelledAsync(
                dbContext, invoice, userId, _currentUserService.CurrentUser?.FullName, reason, locationId,
                autoComplete: await _settingsService.GetSettingAsync("Order.AutoCompleteOnReady", true),
                autoBill: await _settingsService.GetSettingAsync("Order.AutoBillOnComplete", false));

            // The soft-delete flags are set only after the reversal and the order reopening. The
            // next save then persists them together with any changes those calls made through the
            // shared context.
            invoice.IsDeleted = true;
            invoice.DeletedAt = DateTime.UtcNow;
            invoice.DeletedReason = reason;
            
            await dbContext.SaveChangesAsync();

            // ── SETTLE CUSTOMER LEDGER ──────────────────────────────
            if (invoice.CustomerId.HasValue)
            {
                // The ledger is settled only when the invoice has a customer, and only after the
                // deleted flag has been saved. Its changes need their own save.
                await CustomerLedger.SettleAsync(dbContext, invoice.CustomerId.Value);

                // Save ledger changes
                await dbContext.SaveChangesAsync();
            }

            // Create audit record
            var finalSnapshot = JsonSerializer.Serialize(new { 
                InvoiceNumber = invoice.InvoiceNumber, 
                Total = invoice.Total, 
                UserId = userId, 
                PaymentType = invoice.PaymentType.ToString() 
            });
            // The audit record is written last, so if any earlier step throws, no cancellation
            // entry is logged.
            await _auditService.LogExplicitAsync(userId, "إلغاء فاتورة", AuditActionType.DeleteSale, "فاتورة", id.ToString(), $"تم إلغاء فاتورة #{invoice.InvoiceNumber}", updatedEntity: finalSnapshot);
        }

        // --- Suspended Invoices ---
        public async Task<SuspendedInvoice> SuspendInvoiceAsync(SuspendedInvoice suspended)
        {
            using var dbContext = await _dbContextFactory.CreateDbContextAsync();
            // The UTC timestamp is set before Add, so it is persisted and also appears in the
            // audit snapshot.
            suspended.SuspendedAt = DateTime.UtcNow;
            dbContext.SuspendedInvoices.Add(suspended);
            // The draft is saved before the audit call, so suspended.Id holds its saved value when
            // it is used as the audit key.
            await dbContext.SaveChangesAsync();

            // Audit
            string name = "زبون"; int items = 0; decimal total = 0;
            // Any parse error is swallowed and the audit keeps whatever was gathered so far. With
            // nothing gathered, that is the default name "زبون", 0 items and a total of 0.
            try {
                var json = JsonSerializer.Deserialize<JsonElement>(suspended.Data, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                // customerId is used only when it is present, not null and fits an Int32. If that
                // customer is not found, the name falls back to a label built from the id.
                if (json.TryGetProperty("customerId", out var cid) && cid.ValueKind != JsonValueKind.Null && cid.TryGetInt32(out int custId)) {
                    var c = await dbContext.Customers.FindAsync(custId);
                    name = c?.Name ?? $"عميل {custId}";
                }
                // Every array element counts as an item, but only elements with a "total" property
                // add to the sum. For example, totals of 10.5 and 4 plus one element without a
                // total give 3 items and a total of 14.5.
                if (json.TryGetProperty("items", out var itms) && itms.ValueKind == JsonValueKind.Array) {
                    items = itms.GetArrayLength();
                    foreach (var itm in itms.EnumerateArray())
                        if (itm.TryGetProperty("total", out var itmT)) total += itmT.GetDecimal();
                }
            } catch { }

            var snapshot = JsonSerializer.Serialize(new { CustomerName = name, Items = items, Total = total, SuspendedAt = suspended.SuspendedAt, Notes = suspended.Notes });
            // The user name comes from the session and falls back to "النظام" when none is stored.
            await _auditService.LogAsync(AuditActionType.SuspendInvoice, "فاتورة معلقة", suspended.Id.ToString(), _sessionService.Get("FullName", "النظام"), updatedEntity: snapshot);

            return suspended;
        }

        public async Task RestoreInventoryFromItemsAsync(List<InvoiceItem> items, int userId)
        {
            using var dbContext = await _dbContextFactory.CreateDbContextAsync();
            // This overload owns the context and delegates to the overload that takes one, so the
            // context is disposed as soon as restocking returns.
            await RestoreInventoryFromItemsAsync(dbContext, items, userId);
        }
    }
}
