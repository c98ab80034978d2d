/*
 * Reads the two credit-profit settings (the rule and its change record) in a single read-only query and hands their raw values to the
 * rule used by the profit reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    private static async Task<Helpers.CreditProfit.Rule> LoadCreditProfitRuleAsync(JalneVikDbContext db)
    {
        // ToDictionaryAsync throws if either key appears in more than one row.
        var settings = await db.Settings
            .AsNoTracking()
            .Where(s => s.Key == CreditProfit.ModeKey || s.Key == CreditProfit.HistoryKey)
            .ToDictionaryAsync(s => s.Key, s => s.Value);

        // A missing setting is passed as its type's default, so Rule must handle absent values.
        return new Helpers.CreditProfit.Rule(
            settings.GetValueOrDefault(CreditProfit.ModeKey),
            settings.GetValueOrDefault(CreditProfit.HistoryKey));
    }
}
