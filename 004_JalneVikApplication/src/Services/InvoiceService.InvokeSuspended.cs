/*
 * Deletes a suspended invoice by id and writes an audit entry describing it, returning false when
 * no row has that id. A context from the factory loads the row, then the row's Data JSON is read
 * for a customer id to resolve a name. The row is removed and saved before the audit call, so the
 * audit payload is built from values captured earlier.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Validators;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public partial class InvoiceService : IInvoiceService
    {
        public async Task<bool> InvokeSuspendedInvoiceAsync(int suspendedInvoiceId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var suspendedInvoice = await context.SuspendedInvoices.FindAsync(suspendedInvoiceId);
            if (suspendedInvoice == null) return false;

            // Null stored notes fall back to oa.ud.cq(); isPerm keeps the oa.ud.Jx() value unless
            // a customer id is parsed below.
            string? notes = suspendedInvoice.Notes ?? oa.ud.cq();
            string? isPerm = oa.ud.Jx();
            
            // Try to extract customer name from data
            try {
                // Malformed or unparsable Data is swallowed by the empty catch, leaving isPerm at
                // its default.
                var options = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                var dataElement = System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.JsonElement>(suspendedInvoice.Data, options);
                // The property must exist, be non-null and fit an Int32, so 42 matches but 4.5 or
                // "42" do not.
                if (dataElement.TryGetProperty(oa.ud.JY(), out var custIdProp) && custIdProp.ValueKind != System.Text.Json.JsonValueKind.Null && custIdProp.TryGetInt32(out int custId)) {
                    var customer = await context.Customers.FindAsync(custId);
                    // An id with no customer row yields the oa.ud.Jy() prefix followed by the id,
                    // such as a string ending in 42.
                    isPerm = customer?.Name ?? $"{oa.ud.Jy()}{custId}";
                }
            } catch { }

            context.SuspendedInvoices.Remove(suspendedInvoice);
            await context.SaveChangesAsync();

            var auditJson = System.Text.Json.JsonSerializer.Serialize(new { 
                SuspendedNotes = notes, 
                SuspendedAt = suspendedInvoice.SuspendedAt, 
                OriginalData = suspendedInvoice.Data,
                PermanentCustomer = isPerm 
            });
            // Runs only after the delete is saved, so true means both the removal and the audit
            // call completed.
            await _auditService.LogAsync(AuditActionType.InvoiceInvoked, oa.ud.DP(), suspendedInvoiceId.ToString(), _workspaceContext.Get(oa.ud.JZ(), oa.ud.dM()), auditJson);
            return true;
        }
    }
}
