/*
 * Builds one sales row per invoice from a caller-supplied invoice query, adding that invoice's
 * summed returns and their profit effects, which are fetched by a second query keyed on invoice
 * id.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
	private static async Task<List<DailySalesRow>> BuildDailySalesRowsAsync(IQueryable<Invoice> invoicesQuery, JalneVikDbContext context)
	{
		// Profit is total minus extra charge plus extra-charge profit minus item cost, e.g. 100 −
		// 10 + 4 − 60 = 34.
		var invoices = await invoicesQuery
			.AsNoTracking()
			.Select(i => new
			{
				i.Id,
				i.PaymentType,
				i.Total,
				i.ReturnedAmount,
				i.PaidAmount,
				Profit = i.Total - i.ExtraChargeAmount + i.ExtraChargeProfit - i.Items.Sum(ii => ii.CostPrice * ii.Quantity)
			})
			.ToListAsync();

		var referenceDate = await GetReferenceDateAsync(context);

		// Kept as a query so the Contains filter runs as a database subquery rather than a list of
		// loaded ids.
		var invoiceIdsQuery = invoicesQuery.Select(i => i.Id);
		var returns = await context.InvoiceReturns
			.AsNoTracking()
			.Where(r => invoiceIdsQuery.Contains(r.InvoiceId))
			.Select(r => new { r.InvoiceId, r.ReturnDate, r.Amount, r.ProfitEffect })
			.ToListAsync();

		// Several returns on one invoice are summed into one amount, yet ReturnsCount below is
		// still 1.
		var returnsDict = returns.GroupBy(r => r.InvoiceId).ToDictionary(g => g.Key, g => g.Sum(x => x.Amount));
		var profitEffectDict = returns.GroupBy(r => r.InvoiceId).ToDictionary(g => g.Key, g => g.Sum(x => x.ProfitEffect));

		// Every row gets the same reference date, or today when that is null, rather than its
		// invoice's own date.
		var result = invoices.Select(i => new DailySalesRow
		{
			Date = (referenceDate ?? DateTime.Today).Date,
			SalesCount = 1,
			SalesTotal = i.Total,
			ReturnsCount = returnsDict.ContainsKey(i.Id) ? 1 : 0,
			ReturnsTotal = returnsDict.GetValueOrDefault(i.Id, 0),
			NetProfit = i.Profit + profitEffectDict.GetValueOrDefault(i.Id, 0),
			CashVsCredit = $"{i.PaymentType}: {i.PaidAmount:N0}"
		}).ToList();

		return result;
	}
}
