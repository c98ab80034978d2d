/*
 * Deletes a suspended invoice by id and returns false, with no side effects, when no row matches.
 * Otherwise it reads a customer name from the CustomerId in the invoice's stored JSON, saves the
 * deletion, and then writes an audit entry with a snapshot of the removed data.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Helpers.Persian;

namespace JalneVik.Application.Services;

public partial class InvoiceService : IInvoiceService
{
    public async Task<bool> DiscardSuspendedInvoiceAsync(int id)
    {
        using var context = await contextFactory.CreateDbContextAsync();
        var invoice = await context.SuspendedInvoices.FindAsync(id);
        if (invoice == null) return false;

        // Fallback labels keep the audit snapshot meaningful when the notes or the customer are
        // absent.
        var notes = invoice.Notes ?? "بدون عنوان";
        var customerName = "مشتری گذری / عمومی";
        
        try
        {
            var options = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            // Any parse or lookup error is caught below, so a malformed Data string leaves the
            // default customer name.
            var dataElement = System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.JsonElement>(invoice.Data, options);
            if (dataElement.TryGetProperty("CustomerId", out var custIdElem) && custIdElem.ValueKind != System.Text.Json.JsonValueKind.Null && custIdElem.TryGetInt32(out int custId))
            {
                var cust = await context.Customers.FindAsync(custId);
                // If CustomerId is 42 and no customer row exists, the numbered label is used.
                customerName = cust?.Name ?? $"مشتری شماره {custId}";
            }
        }
        catch {}

        context.SuspendedInvoices.Remove(invoice);
        // The audit entry is written only after the deletion has been saved.
        await context.SaveChangesAsync();
        
        // The removed entity is still in memory, so its fields remain readable after the save.
        var snapshot = System.Text.Json.JsonSerializer.Serialize(new
        {
            Summary = notes,
            Date = invoice.SuspendedAt,
            SuspendedInvoiceData = invoice.Data,
            CustomerName = customerName
        });
        await auditService.LogAsync(AuditActionType.DeleteInvoice, EntityTypes.Invoice(), id.ToString(),
            localizer.Get("CurrentUsername", "Unknown"), snapshot);
            
        return true;
    }
}
