/*
 * Reads customer invoices through a database context created per call and disposed on return. The
 * trend query turns each completed, non-deleted invoice in an inclusive range of local days into one
 * date-ordered point. The balance sums what completed credit invoices still owe.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using Validation;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    public async Task<List<SalesTrendPointDto>> GetCustomerBehaviorAsync(int customerId, DateTime fromDate, DateTime toDate)
    {
        (fromDate, toDate) = Helpers.ReportDays.Range(fromDate, toDate);
        using var context = await contextFactory.CreateDbContextAsync();

        return await context.Invoices
            .AsNoTracking()
            .Where(x => x.CustomerId == customerId && x.Date >= fromDate && x.Date <= toDate && x.Status == InvoiceStatus.Completed && !x.IsDeleted)
            .OrderBy(x => x.Date)
            .Select(x => new SalesTrendPointDto
            {
                Date = x.Date,
                Sales = x.Total,
                Profit = x.Total - x.ExtraChargeAmount + x.ExtraChargeProfit - x.Items.Sum(i => i.CostPrice * i.Quantity),
                InvoicesCount = 1
            })
            .ToListAsync();
    }

    public async Task<decimal> GetCustomerBalanceAsync(int customerId)
    {
        // Runs before the context is created, so the check precedes any database access.
        AccessGuard.RequirePermission(authService, stringLocalizer, JalneVik.Core.Constants.PermissionKeys.CashDrawerAccess);

        using var context = await contextFactory.CreateDbContextAsync();

        var accounts = await ProjectInvoiceRowsAsync(context, context.Invoices
            .Where(x => x.CustomerId == customerId && x.PaymentType == PaymentType.Credit && x.Status == InvoiceStatus.Completed && !x.IsDeleted));

        // An empty set sums to 0, and 12.345 rounds to 12.35.
        return Math.Round(accounts.Sum(x => x.Owed), 2, MidpointRounding.AwayFromZero);
    }
}
