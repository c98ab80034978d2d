/*
 * Builds a per-line daily profit list for a date range by combining invoice returns and cash
 * drawer adjustments, skipping rows tied to cancelled or deleted invoices. A cutoff date read from
 * two margin settings decides, for each cash line, whether its stored profit effect is used or its
 * full amount counts as a loss.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    private static async Task<List<DailyProfitDto>> GetDailyProfitAnalysisAsync(DateTime from, DateTime to, JalneVikDbContext db)
    {
        var cutoff = await GetCutoffDateAsync(db);

        var returnItemsQuery = db.InvoiceReturns.AsNoTracking()
            .Where(r => r.ReturnDate >= from && r.ReturnDate <= to && r.Invoice.Status != InvoiceStatus.Cancelled && !r.Invoice.IsDeleted);

        var returnItems = await returnItemsQuery.Select(r => new
        {
            r.ReturnDate,
            r.UserId,
            r.Amount,
            r.ProfitEffect
        }).ToListAsync();

        // سندات الصندوق: تُحتسب ضمن الأرباح.
        var cdtQuery = db.CashDrawerTransactions.AsNoTracking()
            .Where(t => t.Type == CashDrawerTransactionType.Adjustment && t.Date >= from && t.Date <= to
                && !db.Invoices.Any(i => i.Id == t.InvoiceId && (i.Status == InvoiceStatus.Cancelled || i.IsDeleted)));

        var cdtLines = await cdtQuery.Select(t => new
        {
            t.Date,
            t.UserId,
            t.Amount,
            t.ProfitEffect,
            FromInvoice = t.InvoiceId != null || t.InvoiceReturnId != null
        }).ToListAsync();
        var details = new List<DailyProfitDto>();
        // Amounts are made positive; the signed profit for each return is left to
        // ReturnProfit.SignedForReturn.
        details.AddRange(returnItems.Select(r => new DailyProfitDto(
            r.ReturnDate,
            r.UserId.ToString(),
            System.Math.Abs(r.Amount),
            ReturnProfit.SignedForReturn(r.ProfitEffect ?? 0m, System.Math.Abs(r.Amount), from, to)
        )));

        foreach (var ca in cdtLines)
        {
            var amt = System.Math.Abs(ca.Amount);
            // Manual adjustments not linked to an invoice or return are always listed.
            if (!ca.FromInvoice)
            {
                // On or after the cutoff the stored profit is used, falling back to the negated
                // amount; e.g. Amount -50 before the cutoff gives amt 50 and profit -50.
                details.Add(new DailyProfitDto(ca.Date, ca.UserId, amt, IsProfitTracked(ca.Date) ? ca.ProfitEffect ?? -amt : -amt));
                continue;
            }
            // Invoice-linked lines on or after the cutoff are dropped; earlier ones count as a
            // full loss.
            if (!IsProfitTracked(ca.Date))
                details.Add(new DailyProfitDto(ca.Date, ca.UserId, amt, -amt));
        }

        return details;

        // A null cutoff makes every date untracked.
        bool IsProfitTracked(DateTime date) => cutoff is not null && date >= cutoff.Value;
    }
    
    private static async Task<DateTime?> GetCutoffDateAsync(JalneVikDbContext db)
    {
        // ToDictionaryAsync throws if a key appears in two rows; a missing key yields null below.
        var rows = await db.Settings
            .AsNoTracking()
            .Where(s => s.Key == SettingKeys.MarginRule || s.Key == SettingKeys.ReturnProfitMarginRule)
            .ToDictionaryAsync(s => s.Key, s => s.Value);

        return ReturnProfit.MarginRuleFrom(
            rows.GetValueOrDefault(SettingKeys.MarginRule),
            rows.GetValueOrDefault(SettingKeys.ReturnProfitMarginRule));
    }
}
