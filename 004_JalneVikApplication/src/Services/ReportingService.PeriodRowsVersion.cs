/*
 * Builds one list of report rows for a date range from customer returns and operating-expense
 * cash-drawer payments. Return rows are read first and turned into report rows by the parameters
 * object. Expense payments are then filtered against pending or deleted invoices and the
 * voided-return ids, and appended. A cutoff from the latest invoice date decides each payment's
 * profit effect.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.DTOs.Reports;
using JalneVik.Application.Exceptions;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Mappings;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Core.Utils;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    private static async Task<List<ReportRow>> GetPeriodRowsAsync(JalneVikDbContext context, DateTime startDate, DateTime endDate)
    {
        var parameters = new ReportParameters();
        parameters.ReferenceDate = startDate;
        parameters.StartDate = endDate;
        parameters.Context = context;
        parameters.CutoffDate = await GetLatestInvoiceDateAsync(parameters.Context);

        var retsInRange = await parameters.Context.InvoiceReturns
            .AsNoTracking()
            .Where(ir => ir.ReturnDate >= parameters.ReferenceDate && ir.ReturnDate <= parameters.StartDate && ir.Invoice.Status != InvoiceStatus.Pending && !ir.Invoice.IsDeleted)
            .Select(ir => new UserReturnRow(ir.ReturnDate, ir.UserId, ir.Amount, ir.ProfitEffect))
            .ToListAsync();

        // Must be filled before the cash-drawer query, which drops payments whose return id is in
        // this list.
        parameters.ProductIds = await GetVoidedReturnIdsAsync(parameters.Context);

        // Calculate cash drawer transactions
        var txByDate = await parameters.Context.CashDrawerTransactions
            .AsNoTracking()
            .Where(t => t.Type == CashDrawerTxType.OpexPayment && t.Date >= parameters.ReferenceDate && t.Date <= parameters.StartDate &&
                        !parameters.Context.Invoices.Any(i => i.Id == t.InvoiceId && (i.Status == InvoiceStatus.Pending || i.IsDeleted)) &&
                        !(t.InvoiceReturnId != null && parameters.ProductIds.Contains(t.InvoiceReturnId.Value)))
            .Select(t => new CashDrawerRow(t.Date, t.UserId, t.Amount, t.ProfitEffect, t.InvoiceId != null || t.InvoiceReturnId != null))
            .ToListAsync();

        var daily = retsInRange
            .Select(ir => parameters.BuildReturnEntry(ir))
            .ToList();

        foreach (var tx in txByDate)
        {
            // Amounts are made positive: a stored -40 gives amount 40 and a fallback profit effect
            // of -40.
            decimal amt = Math.Abs(tx.Amount);
            // Payments linked to an invoice or return are kept only when IsOnOrAfterCutoff is
            // false, and then always as a full expense.
            if (tx.FromInvoice)
            {
                if (!parameters.IsOnOrAfterCutoff(tx.Date))
                    daily.Add(new ReportRow(tx.Date, tx.UserId, amt, -amt));
                continue;
            }

            // The stored profit effect is used only when IsOnOrAfterCutoff is true and it is
            // non-null.
            decimal pe = !parameters.IsOnOrAfterCutoff(tx.Date) ? -amt : (tx.ProfitEffect ?? -amt);
            daily.Add(new ReportRow(tx.Date, tx.UserId, amt, pe));
        }

        // Return rows come first, then payments in query order, with no sorting.
        return daily;
    }
}
